/*
 * Carries identity fields for one principal and copies all five, including the id, onto a
 * PrincipalIdentity entity. Text fields are optional and stay null when omitted.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class PrincipalIdentityRequest
{
    public int PrincipalIdentityId { get; set; }
    public string? Username { get; set; }
    public string? LongName { get; set; }
    public string? Domain { get; set; }
    public string? Sid { get; set; }
}

public static class PrincipalIdentityRequestExtensions
{
    public static PrincipalIdentity ToPrincipalIdentity(this PrincipalIdentityRequest request)
    {
        return new PrincipalIdentity
        {
            PrincipalIdentityId = request.PrincipalIdentityId,
            Username = request.Username,
            LongName = request.LongName,
            Domain = request.Domain,
            Sid = request.Sid
        };
    }
}
