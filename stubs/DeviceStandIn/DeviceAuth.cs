// Stand-in for a network camera: asks for the device's credentials by digest or basic, as its policy says.
using System.Security.Cryptography;
using System.Text;

namespace DeviceStandIn;

public static class DeviceAuth
{
    private static readonly byte[] NonceKey = RandomNumberGenerator.GetBytes(32);

    /// <summary>True when the request may go on; otherwise the 401 answer has been written.</summary>
    public static async Task<bool> CheckAsync(HttpContext ctx, DeviceState state)
    {
        var path = ctx.Request.Path.Value ?? "";
        bool setupRequired;
        string policy;
        lock (state.Lock)
        {
            setupRequired = state.SetupRequired;
            policy = state.Parameters["root.Network.HTTP.AuthenticationPolicy"];
        }

        if (setupRequired)
        {
            // A device without users tells so in a header and lets only the first user be made.
            ctx.Response.Headers["Axis-Setup"] = "vapix";
            if (path is "/axis-cgi/pwdgrp.cgi" or "/axis-cgi/basicdeviceinfo.cgi") return true;
            ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await ctx.Response.WriteAsync("Device needs its first user (pwdgrp.cgi action=add).\n");
            return false;
        }

        // Unrestricted properties are answered without credentials.
        if (path == "/axis-cgi/basicdeviceinfo.cgi") return true;

        var header = ctx.Request.Headers.Authorization.ToString();
        var realm = "StandIn_" + state.Options.MacHex;
        string? user = null;
        if (policy.Equals("basic", StringComparison.OrdinalIgnoreCase) && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            user = CheckBasic(header[6..].Trim(), state);
        else if (policy.Equals("digest", StringComparison.OrdinalIgnoreCase) && header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            user = CheckDigest(header[7..], ctx.Request.Method, realm, state);

        if (user != null)
        {
            return true;
        }

        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
        ctx.Response.Headers.WWWAuthenticate = policy.Equals("basic", StringComparison.OrdinalIgnoreCase)
            ? $"Basic realm=\"{realm}\""
            : $"Digest realm=\"{realm}\", nonce=\"{NewNonce()}\", algorithm=MD5, qop=\"auth\"";
        return false;
    }

    private static string? CheckBasic(string encoded, DeviceState state)
    {
        string decoded;
        try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(encoded)); }
        catch (FormatException) { return null; }
        var colon = decoded.IndexOf(':');
        if (colon < 0) return null;
        var (user, pwd) = (decoded[..colon], decoded[(colon + 1)..]);
        lock (state.Lock)
            return state.Users.TryGetValue(user, out var u) && u.Password == pwd ? user : null;
    }

    private static string? CheckDigest(string header, string method, string realm, DeviceState state)
    {
        var p = ParseParams(header);
        if (!p.TryGetValue("username", out var user) || !p.TryGetValue("nonce", out var nonce) ||
            !p.TryGetValue("uri", out var uri) || !p.TryGetValue("response", out var response)) return null;
        if (!p.TryGetValue("realm", out var r) || r != realm || !NonceIsOurs(nonce)) return null;
        string password;
        lock (state.Lock)
        {
            if (!state.Users.TryGetValue(user, out var u)) return null;
            password = u.Password;
        }

        // The algorithm parameter is never read, so HA1 is always MD5 of user:realm:password. A
        // client that answers with MD5-sess gets no match here. The digest standard accepts
        // MD5-sess, hashing that value again with the nonce and cnonce.
        var ha1 = Md5($"{user}:{realm}:{password}");
        var ha2 = Md5($"{method}:{uri}");
        // nc, cnonce and qop are always joined in, as empty strings when the client left them out.
        // The digest standard drops all three from the response hash when qop is absent. A reply
        // in that form is refused here, though the standard accepts it.
        var expected = Md5($"{ha1}:{nonce}:{p.GetValueOrDefault("nc")}:{p.GetValueOrDefault("cnonce")}:{p.GetValueOrDefault("qop")}:{ha2}");
        return string.Equals(expected, response, StringComparison.OrdinalIgnoreCase) ? user : null;
    }

    private static Dictionary<string, string> ParseParams(string s)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var i = 0;
        while (i < s.Length)
        {
            while (i < s.Length && (s[i] == ' ' || s[i] == ',')) i++;
            var eq = s.IndexOf('=', i);
            if (eq < 0) break;
            var key = s[i..eq].Trim();
            i = eq + 1;
            string value;
            if (i < s.Length && s[i] == '"')
            {
                var end = s.IndexOf('"', i + 1);
                if (end < 0) end = s.Length;
                value = s[(i + 1)..end];
                i = end + 1;
            }
            else
            {
                var end = s.IndexOf(',', i);
                if (end < 0) end = s.Length;
                value = s[i..end].Trim();
                i = end;
            }
            result[key] = value;
        }
        return result;
    }

    private static string NewNonce()
    {
        var stamp = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
        return Convert.ToHexString(stamp) + Convert.ToHexString(HMACSHA256.HashData(NonceKey, stamp), 0, 16);
    }

    private static bool NonceIsOurs(string nonce)
    {
        if (nonce.Length != 48) return false;
        try
        {
            var stamp = Convert.FromHexString(nonce[..16]);
            return Convert.ToHexString(HMACSHA256.HashData(NonceKey, stamp), 0, 16) == nonce[16..];
        }
        catch (FormatException) { return false; }
    }

    private static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
}
