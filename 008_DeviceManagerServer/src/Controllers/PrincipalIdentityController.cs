/*
 * Maps the principal identity REST endpoints under api/principal-identity onto the web
 * application, so startup calls this once and can keep chaining because the same app is returned.
 * Each handler gets the repository from dependency injection and turns its results into typed HTTP
 * responses. The endpoints list all identities, create one after validating its text fields, and
 * update or delete one by integer id.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers;

public static class PrincipalIdentityController
{
    public static WebApplication RegisterPrincipalIdentityApi(this WebApplication app)
    {

        // Every route below is relative to this group, so "" is the group path itself and
        // "/{id:int}" only matches integer ids; a non-integer segment matches no route here.
        RouteGroupBuilder group = app
            .MapGroup("api/principal-identity")
            .WithTags("Principal Identity");

        // Get all PrincipalIdentity objects
        group.MapGet("", async (IPrincipalIdentityRepository principalIdentityRepository) =>
        {
            IEnumerable<PrincipalIdentity> value = await principalIdentityRepository.GetAllAsync();
            return TypedResults.Ok(value);
        });

        // Add a new PrincipalIdentity to the database
        group.MapPost("", async Task<Results<Created<PrincipalIdentity>, BadRequest<string>>>
            (PrincipalIdentity principalIdentity, IPrincipalIdentityRepository principalIdentityRepository) => {

            // Errors accumulate instead of returning at the first one, so the client sees every
            // missing field in one response.
            string errorStr = string.Empty;
            if (String.IsNullOrWhiteSpace(principalIdentity.Sid))
            {
                errorStr += "Sid is required\n";
            }
            if (String.IsNullOrWhiteSpace(principalIdentity.Username))
            {
                errorStr += "Username is required\n";
            }
            if (String.IsNullOrWhiteSpace(principalIdentity.LongName))
            {
                errorStr += "LongName is required\n";
            }
            if (String.IsNullOrWhiteSpace(principalIdentity.Domain))
            {
                errorStr += "Domain is required\n";
            }

            // Any failed check leaves text in errorStr, so a blank string means the body passed
            // all four checks.
            if (!String.IsNullOrWhiteSpace(errorStr)) {
                // Trim drops the trailing newline of the last message; missing Sid and Domain
                // gives "Sid is required\nDomain is required".
                return TypedResults.BadRequest(errorStr.Trim());
            }

            var value = await principalIdentityRepository.AddAsync(principalIdentity);
            // The Location path uses the id from the value the repository returned rather than
            // from the request body.
            return TypedResults.Created($"api/principal-identity/{value.PrincipalIdentityId}", value);
        });

        // Update a PrincipalIdentity
        group.MapPut("/{id:int}", async Task<Results<NoContent, NotFound, BadRequest>> 
            (int id, PrincipalIdentity principalIdentity, IPrincipalIdentityRepository principalIdentityRepository) => {

            // The route id must equal the id in the body; a mismatch answers 400 before the
            // repository is touched.
            if(id != principalIdentity.PrincipalIdentityId)
            {
                return TypedResults.BadRequest();
            }

            bool isChanged = await principalIdentityRepository.UpdateAsync(principalIdentity);
            // A false result from the repository is reported as 404, so "not changed" and "not
            // found" are not told apart here.
            return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        // Delete a PrincipalIdentity 
        group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>>
            (int id, IPrincipalIdentityRepository principalIdentityRepository) =>
            {
                bool isChanged = await principalIdentityRepository.DeleteAsync(id);
                return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
            });

        return app;
    }
}
