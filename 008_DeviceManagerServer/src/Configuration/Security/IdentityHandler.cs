/*
 * Satisfies the admin access requirement when the user has a "scope" claim exactly equal to
 * "api.all_access". It never calls Fail, so other handlers can still grant access.
 */
using Microsoft.AspNetCore.Authorization;

namespace DeviceManagerServer.Configuration.Security;

public class IdentityHandler : AuthorizationHandler<AdmAccessRequirement>
{
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AdmAccessRequirement requirement)
    {
        var hasScope = context.User.HasClaim(c => c is { Type: "scope", Value: "api.all_access" });
        if (hasScope)
        {
            context.Succeed(requirement);
        }
        
        return Task.CompletedTask;
    }
}
