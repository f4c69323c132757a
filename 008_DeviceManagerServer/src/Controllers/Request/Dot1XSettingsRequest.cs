/*
 * Validates 802.1X settings sent as text and turns them into a Dot1XSettings value.
 * ParseToDot1XSettings runs three independent checks (common name syntax, EAP identity type and
 * thumbprint format), so one call reports every problem at once. Only after all checks pass does
 * it build the real settings. Thumbprints count as well formed when the CertificateThumbprint
 * constructor accepts them. The out value is assigned on both paths, so callers must read the
 * returned ParseResult before using it.
 */
using System.Globalization;

using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Controllers.Request;

public class Dot1XSettingsRequest
{
    /// <summary>
    /// These are the lower-case forms accepted for CommonNameSyntax and EapIdentityType. Input is
    /// lowered with the invariant culture before matching, so "FQDN" or "MacAddress" also match.
    /// The same strings appear in the error text that lists valid values.
    /// </summary>
    private const string Dot1XCommonNameSyntaxIp = "ip";
    private const string Dot1XCommonNameSyntaxFqdn = "fqdn";
    private const string Dot1XCommonNameSyntaxEapIdentity = "eapidentity";
    private const string Dot1XEapIdentityTypeMacaddress = "macaddress";
    private const string Dot1XEapIdentityTypeHostname = "hostname";
    private const string Dot1XEapIdentityTypeCustom = "custom";

    public List<string> VerificationThumbprint { get; set; } = [];
    public int EapolVersion { get; set; }
    public required string EapIdentityType { get; set; }
    public required string CustomEapIdentity { get; set; }
    public required string CommonNameSyntax { get; set; }
    public int ValidDays { get; set; }
    public string? DefaultSigningThumbprint { get; set; }

    public ParseResult ParseToDot1XSettings(out Dot1XSettings settings)
    {
        var errors = new List<ParseError>();

        if (!TryParseCommonNameSyntax(out var parsedCommonNameSyntax))
        {
            errors.Add(new ParseError
            {
                Code = "InvalidCommonNameSyntax",
                Description = $"CommonNameSyntax '{CommonNameSyntax}' is not valid. " +
                              $"Valid values are: {Dot1XCommonNameSyntaxIp}, {Dot1XCommonNameSyntaxFqdn} and {Dot1XCommonNameSyntaxEapIdentity}"
            });
        }

        if (!TryParseEapIdentityType(out var parsedEapIdentityType))
        {
            errors.Add(new ParseError
            {
                Code = "InvalidEapIdentityType",
                Description = $"EapIdentityType '{EapIdentityType}' is not valid. " +
                              $"Valid values are: {Dot1XEapIdentityTypeMacaddress}, {Dot1XEapIdentityTypeHostname} and {Dot1XEapIdentityTypeCustom}"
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

        // On failure the settings carry placeholder values: the parsed identity type or its
        // fallback, Ip syntax, a null default signing thumbprint and no verification thumbprints.
        if (errors.Count > 0)
        {
            settings = new Dot1XSettings(EapolVersion, parsedEapIdentityType, CustomEapIdentity,
                Dot1XCommonNameSyntax.Ip,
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

        settings = new Dot1XSettings(EapolVersion, parsedEapIdentityType, CustomEapIdentity,
            parsedCommonNameSyntax,
            ValidDays,
            defaultSigningThumbprint,
            verificationThumbprint);

        return ParseResult.Success;
    }

    /// <summary>
    /// Any text other than the three accepted values, in any letter case, returns false. The Ip
    /// written to result is then ignored, because the failure path passes Ip itself.
    /// </summary>
    private bool TryParseCommonNameSyntax(out Dot1XCommonNameSyntax result)
    {
        switch (CommonNameSyntax.ToLower(CultureInfo.InvariantCulture))
        {
            case Dot1XCommonNameSyntaxIp:
                result = Dot1XCommonNameSyntax.Ip;
                return true;
            case Dot1XCommonNameSyntaxFqdn:
                result = Dot1XCommonNameSyntax.Fqdn;
                return true;
            case Dot1XCommonNameSyntaxEapIdentity:
                result = Dot1XCommonNameSyntax.EapIdentity;
                return true;
            default:
                result = Dot1XCommonNameSyntax.Ip;
                return false;
        }
    }

    /// <summary>
    /// Maps macaddress, hostname and custom to the device MAC address, device host name and custom
    /// identity types. Unknown text returns false with DeviceMacAddress as fallback, and the
    /// failure path still passes that fallback into the placeholder settings.
    /// </summary>
    private bool TryParseEapIdentityType(out Dot1XEapIdentityType result)
    {
        switch (EapIdentityType.ToLower(CultureInfo.InvariantCulture))
        {
            case Dot1XEapIdentityTypeMacaddress:
                result = Dot1XEapIdentityType.DeviceMacAddress;
                return true;
            case Dot1XEapIdentityTypeHostname:
                result = Dot1XEapIdentityType.DeviceHostName;
                return true;
            case Dot1XEapIdentityTypeCustom:
                result = Dot1XEapIdentityType.Custom;
                return true;
            default:
                result = Dot1XEapIdentityType.DeviceMacAddress;
                return false;
        }
    }

    /// <summary>
    /// Tries to construct each thumbprint and collects the input strings whose construction throws
    /// ArgumentOutOfRangeException; other exceptions escape to the caller. A null default is
    /// skipped. Duplicates are listed once: a malformed default "X" with verification list ["X",
    /// "X"] yields ["X"].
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
