/*
 * Runs the real Program against PostgreSQL in a database of its own and drives the job-last-run
 * and key-value endpoints over HTTP. It then checks through the dependency injection container
 * that EF Core uses the Npgsql provider and that every migration is applied. PostgresServer names
 * a new database for each factory and serves the Negotiate scheme with TestAuthHandler. The
 * finally block deletes that database through the same service provider, so a failing assertion
 * still removes it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using DeviceManagerServer.Models.Context;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// The real Program with Provider:Name=Postgres on an empty database of its own on the PostgreSQL
/// server that .ci/run starts (127.0.0.1, user and password "adm"); the test drops the database.
/// </summary>
public class PostgresTests
{
    private sealed class PostgresServer : WebApplicationFactory<Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseEnvironment("Development");
            builder.UseSetting("Provider:Name", "Postgres");
            // The "N" format gives the GUID as 32 hex digits without hyphens, so each factory
            // names a different database and parallel or repeated runs never share one.
            builder.UseSetting("Provider:ConnectionString", $"Host=127.0.0.1;Username=adm;Password=adm;Database=adm_test_{Guid.NewGuid():N}");
            // The scheme name and Program's policies stay as they are. Only the handler changes,
            // so requests carrying TestAuthHandler.Header are signed in.
            builder.ConfigureTestServices(services =>
                services.PostConfigure<AuthenticationOptions>(o =>
                    o.SchemeMap[NegotiateDefaults.AuthenticationScheme].HandlerType = typeof(TestAuthHandler)));
        }
    }

    [Fact]
    public async Task EmptyDatabase_IsMigrated_AndJobLastRunStampsAndKeyValuesAreKeptAndUpdated()
    {
        using var server = new PostgresServer();
        var client = server.CreateClient(new WebApplicationFactoryClientOptions { BaseAddress = new Uri("https://localhost") });
        client.DefaultRequestHeaders.Add(TestAuthHandler.Header, "tester");
        try
        {
            var added = await client.PostAsJsonAsync("api/job-last-run", new { key = "Warranty", timestamp = "2026-12-14T10:30:00" });
            Assert.Equal(HttpStatusCode.Created, added.StatusCode);
            var stamp = await client.GetFromJsonAsync<JsonObject>("api/job-last-run/Warranty");
            Assert.Equal("2026-12-14T10:30:00", stamp!["timestamp"]!.GetValue<string>());
            var updated = await client.PutAsJsonAsync("api/job-last-run/Warranty", new { key = "Warranty", timestamp = "2026-12-15T08:00:00" });
            Assert.Equal(HttpStatusCode.NoContent, updated.StatusCode);
            stamp = await client.GetFromJsonAsync<JsonObject>("api/job-last-run/Warranty");
            Assert.Equal("2026-12-15T08:00:00", stamp!["timestamp"]!.GetValue<string>());

            // The status is not asserted here. The PUT and GET that follow show that the row
            // exists.
            await client.PostAsJsonAsync("api/key-value", new { key = "k1", value = "v1" });
            Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync("api/key-value/k1", new { key = "k1", value = "v2" })).StatusCode);
            Assert.Equal("v2", (await client.GetFromJsonAsync<JsonObject>("api/key-value/k1"))!["value"]!.GetValue<string>());

            using var scope = server.Services.CreateScope();
            var database = scope.ServiceProvider.GetRequiredService<AdmDbContext>().Database;
            Assert.Equal("Npgsql.EntityFrameworkCore.PostgreSQL", database.ProviderName);
            // Equal sequences mean the empty database was brought up to the last migration at
            // start. A pending or missing migration fails here.
            Assert.Equal(database.GetMigrations(), await database.GetAppliedMigrationsAsync());
        }
        finally
        {
            // A new scope is used because the one above may never have been created if an
            // assertion failed first. The database is dropped before the using on server disposes
            // the factory.
            using var scope = server.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<AdmDbContext>().Database.EnsureDeletedAsync();
        }
    }
}
