/*
 * Maps a scheme name to AuthenticationSchemes case-insensitively, so "basic" and "DIGEST" both
 * match, while any other text yields None.
 */
using System.Net;

namespace DeviceManagerServer.DeviceCommunication.Infrastructure;

public static class AuthenticationSchemesExtensions
{
    private const string Basic = "Basic";
    private const string Digest = "Digest";

    public static AuthenticationSchemes ToAuthenticationSchemes(this string s)
    {
        if (s.Equals(Basic, StringComparison.OrdinalIgnoreCase))
            return AuthenticationSchemes.Basic;

        if (s.Equals(Digest, StringComparison.OrdinalIgnoreCase))
            return AuthenticationSchemes.Digest;

        return AuthenticationSchemes.None;
    }
}
