using Microsoft.AspNetCore.Identity;

namespace DeviceManagerServer.Models.IdentityRoles;

/// <summary>
/// Identity role claim with a string key and a navigation back to its role.
/// </summary>
public class AdmServiceRoleClaim : IdentityRoleClaim<string>
{
    public virtual AdmServiceRole Role { get; set; } = null!;
}
