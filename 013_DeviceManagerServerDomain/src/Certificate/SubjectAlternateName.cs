/*
 * Immutable set of optional subject alternative name values; the strings default to empty and the
 * URI defaults to null.
 */
using System;
using System.Net;

namespace DeviceManagerServer.Domain.Certificate;

public record SubjectAlternateName
{
    public SubjectAlternateName(string userPrincipal = "", string ip = "", Uri? uri = null, string dns = "", string email = "")
    {
        UserPrincipal = userPrincipal;
        // Unparsable IP text, including the empty default, yields a null Ip instead of throwing.
        Ip = IPAddress.TryParse(ip, out var address) ? address : null;
        Uri = uri;
        Dns = dns;
        Email = email;
    }

    public string UserPrincipal { get; }

    public IPAddress? Ip { get; }

    public Uri? Uri { get; }

    public string Dns { get; }

    public string Email { get; }
}
