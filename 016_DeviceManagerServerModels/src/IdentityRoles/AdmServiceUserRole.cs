using Microsoft.AspNetCore.Identity;

namespace DeviceManagerServer.Models.IdentityRoles;

/// <summary>
/// Join between a user and a role, keyed by string ids, with navigations to both ends.
/// </summary>
public class AdmServiceUserRole : IdentityUserRole<string>
{
    public virtual AdmServiceUser User { get; set; } = null!;
    public virtual AdmServiceRole Role { get; set; } = null!;
}
