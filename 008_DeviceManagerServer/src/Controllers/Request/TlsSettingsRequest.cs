/*
 * Validates TLS certificate settings sent as text and turns them into a TlsSettings value.
 * ParseToTlsSettingsRequest checks the common name syntax and the thumbprint format, collecting
 * both errors before failing. Only then does it construct the thumbprints. The syntax accepts only
 * ip or fqdn, matched after lowering with the invariant culture.
 */
using System.Globalization;

using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Controllers.Request;

public class TlsSettingsRequest
{
    private const string TlsCommonNameSyntaxIp = "ip";
    private const string TlsCommonNameSyntaxFqdn = "fqdn";

    public List<string> VerificationThumbprint { get; set; } = [];
    public bool IgnoreCertificateValidation { get; set; }
    public required string CommonNameSyntax { get; set; }
    public int ValidDays { get; set; }
    public string? DefaultSigningThumbprint { get; set; }

    public ParseResult ParseToTlsSettingsRequest(out TlsSettings settings)
    {
        var errors = new List<ParseError>();

        if (!TryParseCommonNameSyntax(out var parsedCommonNameSyntax))
        {
            errors.Add(new ParseError
            {
                Code = "InvalidCommonNameSyntax",
                Description =
                    $"CommonNameSyntax '{CommonNameSyntax}' is not valid. Valid values are: {TlsCommonNameSyntaxIp} and {TlsCommonNameSyntaxFqdn}"
            });
        }

        var malformedThumbprints = GetMalformedThumbprints();
        if (malformedThumbprints.Count > 0)
        {
            errors.Add(new ParseError
            {
                Code = "MalformedThumbprint",
                Description = "The following thumbprints are malformed: " + string.Join(", ", malformedThumbprints)
            });
        }

        // The failure path still assigns settings, using Ip syntax, a null default signing
        // thumbprint and no verification thumbprints. Only the returned result says whether they
        // can be used.
        if (errors.Count > 0)
        {
            settings = new TlsSettings(IgnoreCertificateValidation,
                TlsCommonNameSyntax.Ip,
                ValidDays,
                null!,
                []);
            return ParseResult.Fail(errors.ToArray());
        }

        // Every thumbprint string was already accepted by GetMalformedThumbprints, so these
        // constructions don't meet the ArgumentOutOfRangeException caught there.
        var defaultSigningThumbprint = DefaultSigningThumbprint == null
            ? null
            : new CertificateThumbprint(DefaultSigningThumbprint);

        var verificationThumbprint = VerificationThumbprint
            .Select(x => new CertificateThumbprint(x))
            .ToList();

        settings = new TlsSettings(IgnoreCertificateValidation,
            parsedCommonNameSyntax,
            ValidDays,
            defaultSigningThumbprint,
            verificationThumbprint);
        return ParseResult.Success;
    }

    /// <summary>
    /// Any text other than ip or fqdn, in any letter case, returns false; the Ip fallback written
    /// to result is ignored by the caller.
    /// </summary>
    private bool TryParseCommonNameSyntax(out TlsCommonNameSyntax result)
    {
        switch (CommonNameSyntax.ToLower(CultureInfo.InvariantCulture))
        {
            case TlsCommonNameSyntaxIp:
                result = TlsCommonNameSyntax.Ip;
                return true;
            case TlsCommonNameSyntaxFqdn:
                result = TlsCommonNameSyntax.Fqdn;
                return true;
            default:
                result = TlsCommonNameSyntax.Ip;
                return false;
        }
    }

    /// <summary>
    /// Lists each thumbprint string whose construction throws ArgumentOutOfRangeException, the
    /// default first and each verification entry only once. For example, a verification list ["A",
    /// "A"] with both malformed yields ["A"]. A null default is skipped.
    /// </summary>
    private List<string> GetMalformedThumbprints()
    {
        var malformedThumbprints = new List<string>();

        try
        {
            if (DefaultSigningThumbprint != null)
            {
                _ = new CertificateThumbprint(DefaultSigningThumbprint);
            }
        }
        catch (ArgumentOutOfRangeException)
        {
            malformedThumbprints.Add(DefaultSigningThumbprint!);
        }

        foreach (var thumbprint in VerificationThumbprint)
        {
            try
            {
                _ = new CertificateThumbprint(thumbprint);
            }
            catch (ArgumentOutOfRangeException)
            {
                if (!malformedThumbprints.Contains(thumbprint))
                {
                    malformedThumbprints.Add(thumbprint);
                }
            }
        }

        return malformedThumbprints;
    }
}
