/*
 * Reads and updates the 802.1X settings, refusing an update whose certificate references are not
 * in the certificate authority inventory. Update first collects every verification thumbprint plus
 * the optional default signing thumbprint. It compares them with the first-certificate thumbprints
 * of all stored chains and returns an ErrorInfo listing the missing ones. Only when none is
 * missing is the repository written, and success is signalled by a null result rather than by the
 * absence of an exception.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Exceptions;
using DeviceManagerServer.Service.ErrorManagement;

namespace DeviceManagerServer.Service.Certificate;

public class Dot1XSettingsService : IDot1XSettingsService
{
    private IDot1XSettingRepository settingRepository;
    private ICertificateAuthorityRepository certificateAuthorityRepository;

    public Dot1XSettingsService(IDot1XSettingRepository settingRepository, ICertificateAuthorityRepository certificateAuthorityRepository)
    {
        this.settingRepository = settingRepository;
        this.certificateAuthorityRepository = certificateAuthorityRepository;
    }

    public Dot1XSettings GetSettings()
    {
        var settings = settingRepository.GetSettings();
        return settings;
    }

    public ErrorInfo? Update(Dot1XSettings settings)
    {
        var missing = GetThumbprintsMissingInStore(settings);
        if (missing.Count > 0)
        {
            return GetErrorDetailsForMissingThumbprints(missing);
        }

        try
        {
            settingRepository.Update(settings);
        }
        catch (EntityMissingException entityMissingException)
        {
            return new ErrorInfo() { HeaderKey = "Dot1XSettingsUpdateError", HeaderText = entityMissingException.Message };
        }
        return null;
    }

    private HashSet<CertificateThumbprint> GetThumbprintsMissingInStore(Dot1XSettings settings)
    {
        var existingThumbprints = certificateAuthorityRepository.GetChains().Select((x) =>
            new CertificateThumbprint(x[0].Thumbprint)).ToHashSet();
        var updateSettingsThumbprints = settings.VerificationThumbprint.ToHashSet();
        if (settings.DefaultSigningThumbprint != null)
        {
            updateSettingsThumbprints.Add(settings.DefaultSigningThumbprint);
        }

        // Example: verification {A, B} with default C against stored chains headed A and C gives
        // {B}; duplicates collapse because both sides are sets.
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
