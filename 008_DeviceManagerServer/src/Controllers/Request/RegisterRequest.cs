/*
 * Holds the username and password for creating an account; both are declared required.
 */
namespace DeviceManagerServer.Controllers.Request;

public class RegisterRequest
{
    public required string Username { get; set; }
    public required string Password { get; set; }
}
