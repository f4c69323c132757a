/*
 * Holds the username and password a client sends to log in; both are declared required.
 */
namespace DeviceManagerServer.Controllers.Request;

public class LoginRequest
{
    public required string Username { get; set; }
    public required string Password { get; set; }
}
