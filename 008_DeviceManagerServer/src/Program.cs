/*
 * Builds and runs the Device Management Server's ASP.NET Core host. It registers Negotiate
 * authentication, an authorization fallback policy, JSON options, Kestrel endpoints, the EF Core
 * database provider, per-caller rate limiting, the device HTTP client and the background log
 * cleanup. It then migrates the database and CA settings before the app serves any request.
 * Finally it orders the middleware so that rate limiting, request logging, authentication and
 * authorization run before health checks and controllers.
 */
using System.Security.Principal;
using DeviceManagerServer;
using DeviceManagerServer.Configuration.Controllers;
using DeviceManagerServer.Configuration.Logging;
using DeviceManagerServer.Repository;
using DeviceManagerServer.Repository.CertificateStore;
using DeviceManagerServer.Configuration.Tls;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.DeviceCommunication;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.Extensions;
using DeviceManagerServer.Service;
using DeviceManagerServer.Service.Devices.Communication;
using DeviceManagerServer.Service.Logs;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.AspNetCore.RateLimiting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;
using Scalar.AspNetCore;
using Serilog;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.RateLimiting;

public class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services.AddAuthentication(NegotiateDefaults.AuthenticationScheme).AddNegotiate();
        if (builder.Environment.IsDevelopment())
        {
            builder.Services.AddAuthorization(options =>
            {
                // The default policy only requires an authenticated user, so in development any
                // user who passes Negotiate can reach endpoints that have no authorization
                // metadata of their own.
                options.FallbackPolicy = options.DefaultPolicy;
            });
        }
        else
        {
            builder.Services.AddAuthorization(options =>
            {
                options.AddPolicy("LocalAdminOnly", policy =>
                {
                    policy.RequireAuthenticatedUser();

                    if (OperatingSystem.IsWindows())
                    {
                        // This resolves the SID of the built-in local Administrators group, so the
                        // check does not depend on a localized group name.
                        string administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value;

                        // On Windows, Negotiate identities carry group SID claims of this type, so
                        // only callers who belong to the local Administrators group pass.
                        policy.RequireClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid", administratorsSid);
                    }
                    else
                    {
                        // Off Windows there are no group SIDs to check, so the assertion always
                        // fails and every request that falls under this policy is denied.
                        policy.RequireAssertion(_ => { return false; });
                    }
                });

                // The fallback applies LocalAdminOnly to every endpoint that does not declare its
                // own authorization.
                options.FallbackPolicy = options.GetPolicy("LocalAdminOnly");
            });
        }
        builder.Services.AddHealthChecks();
        builder.Host.ConfigureSeriLog(builder.Environment.IsDevelopment());
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddOpenApi();
        builder.Services.Configure<JsonOptions>(options =>
        {
            options.SerializerOptions.MaxDepth = 128;
            options.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
            options.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            options.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        });
        var config = builder.Configuration;
        if (builder.Environment.IsDevelopment())
        {
            builder.WebHost.ConfigureKestrel(serverOptions =>
            {
                // In development, Kestrel listens only on localhost over HTTPS with the default
                // certificate. The port comes from Kestrel:HttpsPort and is 52365 when that key is
                // absent.
                serverOptions.ListenLocalhost(config.GetValue("Kestrel:HttpsPort", 52365), listenOptions =>
                {
                    listenOptions.UseHttps();
                });
            });
        }
        else
        {
            builder.WebHost.UseCertificateConfiguration(config);
        }
        builder.WebHost.ConfigureKestrel(serverOptions =>
        {
            // This runs in both environments. With no configured value, idle keep-alive
            // connections close after 60 seconds.
            serverOptions.Limits.KeepAliveTimeout = TimeSpan.FromSeconds(config.GetValue("ConnectionSettings:KeepAliveTimeout", 60));
        });
        builder.Services.AddPooledDbContextFactory<AdmDbContext>(options =>
        {
            // SQLite is used when Provider:Name is absent.
            var provider = config.GetValue("Provider:Name", Provider.Sqlite.Name);
            var connectionString = config["Provider:ConnectionString"];
            if (provider == Provider.Sqlite.Name)
            {
                // References written as %NAME% in the connection string are expanded from the
                // environment before the string is parsed.
                var builder = new SqliteConnectionStringBuilder(Environment.ExpandEnvironmentVariables(connectionString))
                {
                    Mode = SqliteOpenMode.ReadWriteCreate,
                    DefaultTimeout = 5000,
                    Pooling = true,
                };
                // DefaultTimeout is in seconds for the connection and CommandTimeout in seconds
                // per command, both bounding waits on a locked SQLite file; a command that still
                // meets SQLITE_BUSY or SQLITE_LOCKED is retried by SqliteBusyExecutionStrategy.
                options.UseSqlite(builder.ConnectionString, b => b.MigrationsAssembly(Provider.Sqlite.Assembly).CommandTimeout(5)
                    .ExecutionStrategy(dependencies => new SqliteBusyExecutionStrategy(dependencies)));
                // SQLite queries do not track entities by default, so changes to loaded entities
                // are saved only if they are attached or tracked explicitly.
                options.UseQueryTrackingBehavior(QueryTrackingBehavior.NoTracking);
                options.EnableSensitiveDataLogging(false);
                options.EnableServiceProviderCaching();
            }
            if (provider == Provider.Postgres.Name)
            {
                options.UseNpgsql(connectionString, b => b.MigrationsAssembly(Provider.Postgres.Assembly));
            }
        }, poolSize: 1024);
        // Each DI scope gets its own context from the pooled factory, and the scope disposes it
        // when the scope ends.
        builder.Services.AddScoped(sp => sp.GetRequiredService<IDbContextFactory<AdmDbContext>>().CreateDbContext());
        builder.Services.AddRateLimiter(options =>
        {
            options.GlobalLimiter = PartitionedRateLimiter.Create<HttpContext, string>(httpContext =>
            {
                // The partition key is the authenticated user name, or the request's Host header
                // when there is no name. Requests that share a key share one limiter.
                var userName = httpContext.User.Identity?.Name ?? httpContext.Request.Headers.Host.ToString();
                // Up to Kestrel:RateLimitTickets requests (default 5) run at once per partition.
                // For example, a sixth concurrent request waits in a queue of up to 50000 and is
                // released oldest first.
                return RateLimitPartition.GetConcurrencyLimiter(userName, _ =>
                    new ConcurrencyLimiterOptions
                    {
                        PermitLimit = config.GetValue("Kestrel:RateLimitTickets", 5),
                        QueueLimit = 50000,
                        QueueProcessingOrder = QueueProcessingOrder.OldestFirst
                    });
            });
            // This runs only when a request cannot get a permit or a queue slot. It answers 429
            // with a plain-text message.
            options.OnRejected = async (context, token) =>
            {
                context.HttpContext.Response.StatusCode = 429;
                await context.HttpContext.Response.WriteAsync("Too many requests. Please try again later.", token);
            };
        });
        builder.Services.ConfigureRepository();
        builder.Services.AddMemoryCache();
        builder.Services.ConfigureDeviceCommunication();
        builder.Services.ConfigureService(config.GetValue("Jobs:MaxParallelJobs", 5));
        // Delegating handlers wrap the primary handler in registration order. An outgoing request
        // passes the chunk-encoding handler first and the unauthorized-discard handler last before
        // reaching HttpClientHandler, and responses travel back in reverse order.
        builder.Services.AddHttpClient(HttpClientIds.Device)
            .ConfigurePrimaryHttpMessageHandler(sp => new HttpClientHandler
            {
                Credentials = sp.GetRequiredService<IDeviceCredentialCache>(),
                ServerCertificateCustomValidationCallback = sp.GetRequiredService<IConnectValidationService>().ValidateCertificate!,
            })
            .AddHttpMessageHandler<HttpMessageHandlerDisableChunkEncoding>()
            .AddHttpMessageHandler<HttpMessageHandlerDisableExpectContinue>()
            .AddHttpMessageHandler<HttpMessageHandlerFixMissingUtf8Dash>()
            .AddHttpMessageHandler<HttpMessageHandlerDiscardCredentialCacheOnUnauthorized>();
        builder.Services.AddScoped<IScopedLogCleanupJob, ScopedLogCleanupJob>();
        builder.Services.AddHostedService<LogCleanupBackgroundService>();
        var app = builder.Build();
        // Migrations run synchronously before the pipeline starts, so no request sees an outdated
        // schema. The CA settings migration uses the already migrated context.
        using (var scope = app.Services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AdmDbContext>();
            context.Database.Migrate();
            scope.ServiceProvider.MigrateCaSettingsAsync(context).GetAwaiter().GetResult();
        }
        // Placing the rate limiter first means rejected or queued requests wait before logging,
        // authentication or controllers do any work.
        app.UseRateLimiter();
        app.MapOpenApi("/openapi/{documentName}.json");
        app.MapScalarApiReference(options => { options.WithTitle("Device Management Server API Reference"); });
        app.UseHttpsRedirection();
        app.UseSerilogRequestLogging(options =>
        {
            // Elapsed time is in milliseconds and is checked first. A 500 response taking 1200 ms
            // logs as Warning, a 500 in 50 ms as Error, a 404 as Warning, and a fast 200 as Debug.
            options.GetLevel = (context, elapsed, e) =>
                elapsed > 1000
                    ? Serilog.Events.LogEventLevel.Warning
                    : context.Response.StatusCode >= StatusCodes.Status500InternalServerError || e != null
                        ? Serilog.Events.LogEventLevel.Error
                        : context.Response.StatusCode >= StatusCodes.Status400BadRequest
                            ? Serilog.Events.LogEventLevel.Warning
                            : Serilog.Events.LogEventLevel.Debug;
        });
        // Authentication must precede authorization so that the fallback policies see the
        // Negotiate identity.
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseHealthChecks("/api/health");
        app.ConfigureControllers();
        app.UseShutdown();
        app.Run();
    }
}
