/*
 * Checks and normalizes a certificate thumbprint before storing it. Input must be exactly 40
 * hexadecimal characters, so a 39-character string or one containing 'g' is rejected.
 */
using System;
using System.Linq;

namespace DeviceManagerServer.Domain.Certificate;

public record CertificateThumbprint
{
    private readonly string _value;

    public CertificateThumbprint(string value)
    {
        if (string.IsNullOrEmpty(value)) throw new ArgumentOutOfRangeException(nameof(value), "Certificate thumbprint must not be null or empty.");
        if (!(value.Length.Equals(40) && value.All(Uri.IsHexDigit))) throw new ArgumentOutOfRangeException(nameof(value), "Certificate thumbprint must be a valid SHA-1 checksum");

        // Upper-casing makes thumbprints that differ only in letter case compare equal as records.
        _value = value.ToUpperInvariant();
    }

    public string Value => _value;

    public override string ToString() => $"CertificateThumbprint#{Value}";
}
