using Microsoft.AspNetCore.Identity;

namespace DeviceManagerServer.Models.IdentityRoles;

/// <summary>
/// Identity role with navigation collections of its user links and its claims, both initialized
/// empty so they can be added to without a null check.
/// </summary>
public class AdmServiceRole : IdentityRole
{
    public virtual ICollection<AdmServiceUserRole> UserRoles { get; set; } = new List<AdmServiceUserRole>();

    public virtual ICollection<AdmServiceRoleClaim> RoleClaims { get; set; } = new List<AdmServiceRoleClaim>();
}
