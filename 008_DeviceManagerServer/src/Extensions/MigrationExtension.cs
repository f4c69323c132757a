/*
 * Moves CA, TLS and Dot1X settings kept as JSON under fixed keys in the key-value table into the
 * certificate-authority repository and the settings services. MigrateCaSettingsAsync first loads
 * the CA PKCS#12 and adds it to the repository, keeping its thumbprint. It then reads the legacy
 * TLS and Dot1X JSON, merges each with the current settings, and writes both back with that
 * thumbprint and the CA's valid-days value. Each legacy key is deleted once handled, so a later
 * run finds none of the three and returns at once.
 */
using DeviceManagerServer.Domain.Certificate;
using Microsoft.Extensions.Logging;
using DeviceManagerServer.Extensions.Entities;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Encryption;
using DeviceManagerServer.Service.Certificate;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace DeviceManagerServer.Extensions;

public static class MigrationExtension
{
    private const string CaSettingsKey = "CASettings";

    /// <summary>
    /// The TLS settings were stored under the HttpsSettings key, so the key name differs from the
    /// type name.
    /// </summary>
    private const string Dot1XLegacySettingsKey = "Dot1XSettings";
    private const string TlsLegacySettingsKey = "HttpsSettings";
    private const string CaMigrationFileName = "ca-migration.p12";
    /// <summary>
    /// Machine-wide application data folder, used only when a CA certificate cannot be loaded.
    /// </summary>
    private static readonly string MigrationRecoveryDirectory = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Northwind Certificate Recovery");

    public static async Task MigrateCaSettingsAsync(this IServiceProvider serviceProvider, AdmDbContext context)
    {
        // These three reads go through the context directly, only to decide whether any migration
        // is needed; the later reads use the repository.
        var caSettingsJson = context.KeyValues.Where(kv => kv.Key == CaSettingsKey).Select(kv => kv.Value).FirstOrDefault();
        var tlsLegacyJson = context.KeyValues.Where(kv => kv.Key == TlsLegacySettingsKey).Select(kv => kv.Value).FirstOrDefault();
        var dot1XLegacyJson = context.KeyValues.Where(kv => kv.Key == Dot1XLegacySettingsKey).Select(kv => kv.Value).FirstOrDefault();

        // With no legacy data present, the method returns before resolving any service.
        if (caSettingsJson == null && tlsLegacyJson == null && dot1XLegacyJson == null)
        {
            return;
        }

        var encryptor = serviceProvider.GetRequiredService<IStringEncryption>();
        var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
        var keyValueRepository = serviceProvider.GetRequiredService<IKeyValueRepository>();
        var tlsSettingService = serviceProvider.GetRequiredService<ITlsSettingsService>();
        var dot1XSettingsService = serviceProvider.GetRequiredService<IDot1XSettingsService>();
        var certificateAuthorityRepository = serviceProvider.GetRequiredService<ICertificateAuthorityRepository>();
        var logger = loggerFactory.CreateLogger("MigrationExtension");

        // Stays empty unless the CA chain loads and is stored; the update methods turn an empty
        // value into a null thumbprint.
        var thumbprint = string.Empty;
        CaSettingsEntity? caSettings = null;

        try
        {
            caSettings = caSettingsJson is not null
                ? JsonSerializer.Deserialize<CaSettingsEntity>(caSettingsJson)
                : null;

            // The pattern is false for a missing entity, a null certificate or a zero-length
            // array, and all three lead to plain key deletion.
            if (caSettings?.Certificate is { Length: > 0 })
            {
                var keyChain = await LoadCertificateChainAsync(serviceProvider, caSettings, encryptor, logger);
                AddCertificateToInventory(certificateAuthorityRepository, keyChain);
                // The key is removed only after AddChain returns, so an exception from loading or
                // adding skips this delete.
                await keyValueRepository.DeleteAsync(CaSettingsKey);
                // LoadCertificateChainAsync returns a one-element collection, so index 0 is the
                // loaded CA.
                thumbprint = keyChain[0].Thumbprint;
            }
            else
            {
                // No certificate loaded. Clean up the legacy key.
                await keyValueRepository.DeleteAsync(CaSettingsKey);
            }
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.Security.Cryptography.CryptographicException)
        {
            // Only these two exception types are caught; any other, such as a JsonException from
            // malformed CA JSON, ends the whole migration before TLS and Dot1X are touched. A load
            // failure still leaves caSettings deserialized, so its ValidDays carries on while the
            // thumbprint stays empty.
            logger.LogCaSettingsMigrationFailed(ex);
        }

        // Read after the CA step so both updates can use its thumbprint.
        var tlsLegacySettings = GetLegacyTlsSettings(keyValueRepository);
        var dot1XLegacySettings = GetLegacyDot1XSettings(keyValueRepository);

        // Example: with CA JSON holding ValidDays 365, both updates receive 365; with no CA JSON
        // the value is null and each keeps its current ValidDays.
        UpdateTlsSettings(tlsSettingService, tlsLegacySettings, caSettings?.ValidDays, thumbprint);
        UpdateDot1XSettings(dot1XSettingsService, certificateAuthorityRepository, dot1XLegacySettings, caSettings?.ValidDays, thumbprint);

        // The legacy keys are deleted only after both updates return, so an exception in either
        // update leaves them for the next run.
        await keyValueRepository.DeleteAsync(TlsLegacySettingsKey);
        await keyValueRepository.DeleteAsync(Dot1XLegacySettingsKey);
    }

    /// <summary>
    /// Decrypts the stored passphrase and opens the PKCS#12. On failure it writes the raw bytes to
    /// the recovery folder, removes the CA key, and rethrows as InvalidOperationException so the
    /// caller's filter catches it.
    /// </summary>
    private static async Task<X509Certificate2Collection> LoadCertificateChainAsync(IServiceProvider serviceProvider, CaSettingsEntity caSettings, IStringEncryption encryptor, ILogger logger)
    {
        var decryptedPassPhrase = encryptor.Decrypt(caSettings.EncryptedPassPhrase);
        // A decrypted empty passphrase is passed to the loader as no password.
        if (decryptedPassPhrase == "")
        {
            decryptedPassPhrase = null;
        }

        try
        {
            // MachineKeySet stores the private key for the machine, PersistKeySet keeps it after
            // the object is disposed, and Exportable lets it be exported later.
            var x509Certificate2 = X509CertificateLoader.LoadPkcs12(caSettings.Certificate, decryptedPassPhrase, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            return [x509Certificate2];
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
            // Remains null if writing the file throws, which selects the second message below.
            string? filePath = null;
            try
            {
                filePath = WriteCertificateToFile(caSettings.Certificate);
                logger.LogCertificateLoadingFailed(filePath);

                var keyValueRepository = serviceProvider.GetRequiredService<IKeyValueRepository>();
                // Deleting the CA key here happens before the throw, so the caller's own delete at
                // the success path never runs for this case.
                await keyValueRepository.DeleteAsync(CaSettingsKey);
            }
            catch(Exception dumpEx)
            {
                // A failed dump is only logged, so the original load error is still what gets
                // thrown.
                logger.LogCertificateDumpFailed(dumpEx);
            }

            // Path.GetDirectoryName returns null for a null path, so the message names the
            // recovery folder only when the dump succeeded.
            var failureMessage = Path.GetDirectoryName(filePath) != null
                ? $"CA certificate could not be loaded. Re-import the dumped PKCS#12 from '{Path.GetDirectoryName(filePath)}' and provide the correct passphrase."
                : "CA certificate could not be loaded. If it is password-protected and passphrase was not saved, provide the passphrase or re-upload the certificate.";

            // The original CryptographicException is kept as the inner exception.
            throw new InvalidOperationException(failureMessage, ex);
        }
    }

    /// <summary>
    /// The file name is fixed, so each failed load overwrites the previous dump.
    /// </summary>
    private static string WriteCertificateToFile(byte[] certificateBytes)
    {
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(MigrationRecoveryDirectory);
        var filePath = Path.Combine(MigrationRecoveryDirectory, CaMigrationFileName);
        File.WriteAllBytes(filePath, certificateBytes);
        return filePath;
    }

    private static void AddCertificateToInventory(ICertificateAuthorityRepository certificateAuthorityRepository, X509Certificate2Collection keyChain)
    {
        certificateAuthorityRepository.AddChain(keyChain);
    }

    private static LegacyTlsSettings? GetLegacyTlsSettings(IKeyValueRepository keyValueRepository)
    {
        // A missing key yields null, which the update methods treat as keeping all current values.
        var legacyEntity = keyValueRepository.Find(TlsLegacySettingsKey);
        return legacyEntity != null ? JsonSerializer.Deserialize<LegacyTlsSettings>(legacyEntity.Value) : null;
    }

    private static LegacyDot1XSettings? GetLegacyDot1XSettings(IKeyValueRepository keyValueRepository)
    {
        var legacyEntity = keyValueRepository.Find(Dot1XLegacySettingsKey);
        return legacyEntity != null ? JsonSerializer.Deserialize<LegacyDot1XSettings>(legacyEntity.Value) : null;
    }

    private static void UpdateDot1XSettings(IDot1XSettingsService settingsService, ICertificateAuthorityRepository certificateAuthorityRepository, LegacyDot1XSettings? settings, int? validDays, string thumbprint)
    {
        var currentSettings = settingsService.GetSettings();
        var certificates = new List<X509Certificate2>();
        // The legacy Dot1X CA is loaded with no password and default key storage, then both stored
        // in the repository and listed in the new settings.
        if (settings?.CACertificate is { Length: > 0 })
        {

            var caCertificate = X509CertificateLoader.LoadPkcs12(settings.CACertificate, password: null, X509KeyStorageFlags.DefaultKeySet);
            certificateAuthorityRepository.AddChain(new X509Certificate2Collection(caCertificate));
            certificates.Add(caCertificate);
        }

        // The legacy properties are non-nullable, so current values are used only when no legacy
        // settings exist at all, not field by field.
        var eapolVersion = settings?.EapolVersion ?? currentSettings.EapolVersion;
        var eapIdentityType = settings?.EapIdentityType ?? (int)currentSettings.EapIdentityType;
        var customEapIdentity = settings?.CustomEapIdentity ?? currentSettings.CustomEapIdentity;
        var commonNameSyntax = settings?.CommonNameSyntax ?? (int)currentSettings.CommonNameSyntax;

        // The integer casts do no range check, so an unknown stored number becomes an undefined
        // enum value. The certificate list holds at most the one legacy Dot1X CA.
        var dto = new DeviceManagerServer.Domain.Certificate.Dot1XSettings(
            eapolVersion,
            (Dot1XEapIdentityType)eapIdentityType,
            customEapIdentity,
            (Dot1XCommonNameSyntax)commonNameSyntax,
            validDays ?? currentSettings.ValidDays,
            thumbprint == "" ? null : new CertificateThumbprint(thumbprint),
            certificates.Select(c => new CertificateThumbprint(c.Thumbprint)).ToList());

        // Settings are written even without legacy data, which then only updates ValidDays and the
        // CA thumbprint.
        settingsService.Update(dto);
    }

    private static void UpdateTlsSettings(ITlsSettingsService settingsService, LegacyTlsSettings? settings, int? validDays, string thumbprint)
    {
        var currentSettings = settingsService.GetSettings();

        // As with Dot1X, each fallback applies only when the whole legacy object is null.
        var ignoreCertificateValidation = settings?.IgnoreCertificateValidation ?? currentSettings.IgnoreCertificateValidation;
        var commonNameSyntax = settings?.CommonNameSyntax ?? (int)currentSettings.CommonNameSyntax;

        // TLS gets an empty extra-certificate list, unlike Dot1X, which may carry its legacy CA.
        var dto = new DeviceManagerServer.Domain.Certificate.TlsSettings(
            ignoreCertificateValidation,
            (TlsCommonNameSyntax)commonNameSyntax,
            validDays ?? currentSettings.ValidDays,
            thumbprint == "" ? null : new CertificateThumbprint(thumbprint),
            []);

        settingsService.Update(dto);
    }
}
