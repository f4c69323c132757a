/*
 * Constants naming a scope claim type and an all-access value.
 */
namespace DeviceManagerServer.Models.IdentityRoles;

public static class ClaimConstants
{
    public const string Type = "scope";
    public const string AllAccess = "api.all_access";
}
