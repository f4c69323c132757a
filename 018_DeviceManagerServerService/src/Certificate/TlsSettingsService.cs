/*
 * Reads and updates the TLS settings, rejecting an update that names certificates absent from the
 * certificate authority inventory. Update gathers the verification thumbprints and the optional
 * default signing thumbprint, then subtracts the first-certificate thumbprints of all stored
 * chains. If any are left over it returns an ErrorInfo listing them; otherwise it writes through
 * the repository. A null result means success, and a repository EntityMissingException becomes an
 * ErrorInfo carrying its message.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Exceptions;
using DeviceManagerServer.Service.ErrorManagement;

namespace DeviceManagerServer.Service.Certificate;

public class TlsSettingsService : ITlsSettingsService
{
    private ITlsSettingRepository tlsSettingRepository;
    private ICertificateAuthorityRepository certificateAuthorityRepository;

    public TlsSettingsService(ITlsSettingRepository tlsSettingRepository, ICertificateAuthorityRepository certificateAuthorityRepository)
    {
        this.tlsSettingRepository = tlsSettingRepository;
        this.certificateAuthorityRepository = certificateAuthorityRepository;
    }

    public TlsSettings GetSettings()
    {
        var settings = tlsSettingRepository.GetSettings();
        return settings;
    }

    public ErrorInfo? Update(TlsSettings settings)
    {
        var missing = GetThumbprintsMissingInAuthority(settings);
        if (missing.Count > 0)
        {
            return GetErrorDetailsForMissingThumbprints(missing);
        }

        try
        {
            tlsSettingRepository.Update(settings);
        }
        catch (EntityMissingException entityMissingException)
        {
            return new ErrorInfo() { HeaderKey = "TlsSettingsUpdateError", HeaderText = entityMissingException.Message };
        }
        return null;
    }

    private HashSet<CertificateThumbprint> GetThumbprintsMissingInAuthority(TlsSettings settings)
    {
        // Only each stored chain's first certificate counts as present, so a thumbprint matching
        // an intermediate or root inside a chain is still reported missing. Example: verification
        // {A, B} with default C against chains headed A and C leaves {B}.
        var existingThumbprints = certificateAuthorityRepository.GetChains().Select((x) =>
            new CertificateThumbprint(x[0].Thumbprint)).ToHashSet();
        var updateSettingsThumbprints = settings.VerificationThumbprint.ToHashSet();
        if (settings.DefaultSigningThumbprint != null)
        {
            updateSettingsThumbprints.Add(settings.DefaultSigningThumbprint);
        }

        return updateSettingsThumbprints.Except(existingThumbprints).ToHashSet();
    }

    private static ErrorInfo GetErrorDetailsForMissingThumbprints(HashSet<CertificateThumbprint> missing)
    {
        return new ErrorInfo()
        {
            HeaderKey = "MissingThumbprintError",
            HeaderText = "Certificate thumbprint not found in inventory",
            DetailHeader = "MissingThumbprints",
            Detail = missing.Select(x => x.Value).ToList()
        };
    }
}
