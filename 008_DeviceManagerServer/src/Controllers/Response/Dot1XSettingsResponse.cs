/*
 * Converts domain Dot1XSettings into a read-only response. The constructor turns the two enums
 * into lowercase strings, copies the numeric settings and flattens the thumbprint value objects to
 * plain strings. Nothing can be changed after construction.
 */
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Controllers.Response;

public class Dot1XSettingsResponse
{
    /// <summary>
    /// These constants are the exact strings clients see for each enum value, so changing one
    /// changes the API output.
    /// </summary>
    private const string Dot1XCommonNameSyntaxIp = "ip";
    private const string Dot1XCommonNameSyntaxFqdn = "fqdn";
    private const string Dot1XCommonNameSyntaxEapIdentity = "eapidentity";

    private const string Dot1XEapIdentityTypeMacaddress = "macaddress";
    private const string Dot1XEapIdentityTypeHostname = "hostname";
    private const string Dot1XEapIdentityTypeCustom = "custom";

    public Dot1XSettingsResponse(Dot1XSettings settings)
    {
        // An enum value outside the three handled cases throws ArgumentOutOfRangeException, and
        // the whole settings object is reported as the bad value.
        var syntax = settings.CommonNameSyntax switch
        {
            Dot1XCommonNameSyntax.Ip => Dot1XCommonNameSyntaxIp,
            Dot1XCommonNameSyntax.Fqdn => Dot1XCommonNameSyntaxFqdn,
            Dot1XCommonNameSyntax.EapIdentity => Dot1XCommonNameSyntaxEapIdentity,
            _ => throw new ArgumentOutOfRangeException(nameof(settings), settings, null),
        };

        // This switch follows the same rule for the EAP identity type: for example, DeviceHostName
        // becomes "hostname", and any other value throws.
        var eapIdentityType = settings.EapIdentityType switch
        {
            Dot1XEapIdentityType.DeviceMacAddress => Dot1XEapIdentityTypeMacaddress,
            Dot1XEapIdentityType.DeviceHostName => Dot1XEapIdentityTypeHostname,
            Dot1XEapIdentityType.Custom => Dot1XEapIdentityTypeCustom,
            _ => throw new ArgumentOutOfRangeException(nameof(settings), settings, null),
        };

        EapolVersion = settings.EapolVersion;
        EapIdentityType = eapIdentityType;
        CustomEapIdentity = settings.CustomEapIdentity;
        CommonNameSyntax = syntax;
        ValidDays = settings.ValidDays;
        // A missing default signing thumbprint gives null instead of an exception.
        DefaultSigningThumbprint = settings.DefaultSigningThumbprint?.Value;
        // Keeps only each thumbprint's Value, in the original order. An empty source list gives an
        // empty list.
        VerificationThumbprint = settings.VerificationThumbprint.Select(t => t.Value).ToList();
    }

    /// <summary>
    /// The properties are get-only, so the constructor is the only place they are set.
    /// </summary>
    public int EapolVersion { get;  }
    public string EapIdentityType { get;  }
    public string CustomEapIdentity { get;  }
    public string CommonNameSyntax { get;  }
    public int ValidDays { get; }
    public string? DefaultSigningThumbprint { get; }
    public List<string> VerificationThumbprint { get; }
}
