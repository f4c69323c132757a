/*
 * Exposes HTTP endpoints for listing, creating, updating and deleting authorization rules under
 * api/authorization. Each handler hands storage to an IAuthorizationRuleRepository that is
 * injected per request. The GET handler narrows the result by an optional name query value, and
 * POST checks the required fields before adding. PUT and DELETE turn the repository's boolean
 * outcome into 204 or 404.
 */
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Routing;

namespace DeviceManagerServer.Controllers;

public static class AuthorizationRuleController
{
    /// <summary>
    /// Extension method called on the built app; it returns the same app so registrations can be
    /// chained.
    /// </summary>
    public static WebApplication RegisterAuthorizationApi(this WebApplication app)
    {
        var group = app
            .MapGroup("api/authorization")
            .WithTags("Authorization Rule");
        group
            .MapGet(
                "",
                async Task<Results<Ok<IEnumerable<Models.Entities.AuthorizationRule>>, NotFound>> (string? name, IAuthorizationRuleRepository authorizationRepository) =>
                    name switch
                    {
                        "group" => await authorizationRepository.GetGroupsAsync() is { Count: not 0 } groups
                            ? TypedResults.Ok(groups.AsEnumerable())
                            : TypedResults.Ok(Enumerable.Empty<Models.Entities.AuthorizationRule>()),
                        "user" => await authorizationRepository.GetUsersAsync() is { Count: not 0 } users
                            ? TypedResults.Ok(users.AsEnumerable())
                            : TypedResults.Ok(Enumerable.Empty<Models.Entities.AuthorizationRule>()),
                        null => TypedResults.Ok(await authorizationRepository.GetAllAsync()),
                        _ => TypedResults.NotFound()
                    }
            )
            .WithSummary("Get all authorization data")
            .WithDescription("Get all users and tags authorized to log in");
        group.MapPost("", async Task<Results<Created<Models.Entities.AuthorizationRule>, BadRequest<string>>> (Models.Entities.AuthorizationRule authorization, IAuthorizationRuleRepository authorizationRepository) =>
        {
            // Messages accumulate so that one response reports every missing field. With both
            // fields blank the body is "Sid is required\nName is required", because Trim drops the
            // final newline.
            var errors = string.Empty;
            if (string.IsNullOrWhiteSpace(authorization.Sid))
                errors += $"{nameof(authorization.Sid)} is required\n";
            if (string.IsNullOrWhiteSpace(authorization.Name))
                errors += $"{nameof(authorization.Name)} is required\n";

            if (!string.IsNullOrWhiteSpace(errors)) return TypedResults.BadRequest(errors.Trim());

            var result = await authorizationRepository.AddAsync(authorization);
            // The location header uses the Id on the entity the repository returns, not the Id
            // that was posted.
            return TypedResults.Created($"api/authorization/{result.Id}", result);
        });

        group.MapPut("/{id:int}", async Task<Results<NoContent, NotFound, BadRequest>> (int id, Models.Entities.AuthorizationRule authorization, IAuthorizationRuleRepository authorizationRepository) =>
        {
            // The route id must equal the body's Id, so a URL naming one rule cannot update a
            // different one.
            if (id != authorization.Id) return TypedResults.BadRequest();

            // A false result from UpdateAsync is reported as the rule not being found.
            return await authorizationRepository.UpdateAsync(authorization) ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        group.MapDelete("/{id:int}",
            async Task<Results<NoContent, NotFound>> (int id, IAuthorizationRuleRepository authorizationRepository) =>
                await authorizationRepository.DeleteAsync(id) ? TypedResults.NoContent() : TypedResults.NotFound());
        return app;
    }
}
