/*
 * Carries an old and a new password, both optional, for a password change.
 */
namespace DeviceManagerServer.Controllers.Request;

public class UserInfoRequest
{
    public string? OldPassword { get; set; }
    public string? NewPassword { get; set; }
}
