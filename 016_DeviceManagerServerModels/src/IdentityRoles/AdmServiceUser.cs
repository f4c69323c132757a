using Microsoft.AspNetCore.Identity;

namespace DeviceManagerServer.Models.IdentityRoles;

/// <summary>
/// Identity user with a navigation collection of its role links, initialized empty.
/// </summary>
public class AdmServiceUser : IdentityUser
{
    public virtual ICollection<AdmServiceUserRole> UserRoles { get; set; } = new List<AdmServiceUserRole>();
}
