/*
 * On Windows, satisfies the admin access requirement when the user has a group SID claim equal to
 * the built-in Administrators SID. It never fails the requirement.
 */
using System.Security.Principal;
using Microsoft.AspNetCore.Authorization;

namespace DeviceManagerServer.Configuration.Security;

public class LocalAdminHandler : AuthorizationHandler<AdmAccessRequirement>
{
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AdmAccessRequirement requirement)
    {
        // SecurityIdentifier is a Windows-only API, so non-Windows hosts return here and leave the
        // decision to other handlers.
        if (!OperatingSystem.IsWindows()) return Task.CompletedTask;

        var administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value;

        var isAdmin = context.User.HasClaim(c =>
            c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid" &&
            c.Value == administratorsSid
        );
        
        if (isAdmin)
        {
            context.Succeed(requirement);
        }

        return Task.CompletedTask;
    }
}
