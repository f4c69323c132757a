/*
 * A required user name and its roles, which default to an empty sequence.
 */
using System.Collections.Generic;

namespace DeviceManagerServer.Controllers.Response
{
    public class UserInfoResponse
    {
        public required string Username { get; set; }
        public IEnumerable<string> Roles { get; set; } = [];
    }
}
