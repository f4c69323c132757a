/*
 * Decides whether a device's TLS certificate is accepted during an HTTP request, in three stages.
 * If validation is switched off in the cached TLS settings, every certificate is accepted. An OS
 * result with no errors, or only a name mismatch, is accepted next. Otherwise the chain is rebuilt
 * against stored certificate-authority chains chosen by thumbprint. TLS settings and successful
 * chain results share one memory cache under different keys.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Repository.Database;

using Microsoft.Extensions.Caching.Memory;

using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Devices.Communication;

public class ConnectValidationService : IConnectValidationService
{
    private readonly ICertificateAuthorityRepository certificateAuthorityRepository;
    private readonly ITlsSettingRepository tlsSettingRepository;
    private readonly IMemoryCache memoryCache;
    private const string TlsSettingKey = "TlsSettingKey";
    /// <summary>
    /// Serializes GetOrCreate for the settings entry, so concurrent validations after expiry wait
    /// for one repository read instead of each loading the settings.
    /// </summary>
    private readonly Lock cacheLock;

    public ConnectValidationService(
        ICertificateAuthorityRepository certificateAuthorityRepository,
        ITlsSettingRepository tlsSettingRepository,
        IMemoryCache memoryCache)
    {
        this.certificateAuthorityRepository = certificateAuthorityRepository;
        this.tlsSettingRepository = tlsSettingRepository;
        this.memoryCache = memoryCache;
        this.cacheLock = new Lock();
    }

    public bool ValidateCertificate(
        HttpRequestMessage httpRequestMessage,
        X509Certificate2? x509Certificate2,
        X509Chain? x509Chain,
        SslPolicyErrors sslPolicyErrors)
    {
        if (!IsTlsCertificateValidationActive())
        {
            return true;
        }
        if (IsCertificateTrustedByOs(sslPolicyErrors))
        {
            return true;
        }
        return IsCertificateTrustedByCustomRoot(x509Certificate2, x509Chain);
    }

    private bool IsTlsCertificateValidationActive()
    {
        var tlsSetting = GetCachedTlsSettings();
        return !tlsSetting.IgnoreCertificateValidation;
    }

    private bool IsCertificateTrustedByCustomRoot(X509Certificate2? x509Certificate2, X509Chain? x509Chain)
    {
        // A certificate whose chain built successfully within the last five minutes is accepted
        // without rebuilding.
        if (memoryCache.TryGetValue(x509Certificate2?.Thumbprint ?? "", out bool isCacheValid) && isCacheValid)
        {
            return true;
        }
        x509Chain ??= new X509Chain();
        var tlsSetting = GetCachedTlsSettings();
        // Trusted roots are the configured verification thumbprints, plus the default signing
        // thumbprint when it is set. Only stored chains whose first certificate matches one of
        // these are loaded.
        var thumbprints = tlsSetting.VerificationThumbprint.ToHashSet();
        if (tlsSetting.DefaultSigningThumbprint != default)
        {
            thumbprints.Add(tlsSetting.DefaultSigningThumbprint);
        }
        var customRootCertificates = certificateAuthorityRepository.GetChains()
            .Where(x => thumbprints.Contains(new CertificateThumbprint(x[0].Thumbprint)));

        // Only the selected chains serve as trust anchors, and revocation is not checked.
        var chainPolicy = new X509ChainPolicy
        {
            TrustMode = X509ChainTrustMode.CustomRootTrust,
            RevocationMode = X509RevocationMode.NoCheck
        };
        foreach (var customRootCertificate in customRootCertificates)
        {
            chainPolicy.CustomTrustStore.AddRange(customRootCertificate);
        }
        x509Chain.ChainPolicy = chainPolicy;

        // A null certificate fails without building. Only successes are cached, so a failed
        // certificate is rebuilt on every call.
        var isValid = x509Certificate2 != null && x509Chain.Build(x509Certificate2);
        if (isValid)
        {
            memoryCache.Set(x509Certificate2.Thumbprint, isValid, TimeSpan.FromMinutes(5));
        }
        return isValid;
    }

    private static bool IsCertificateTrustedByOs(SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None ||
    sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch;
    }

    private TlsSettings GetCachedTlsSettings()
    {
        using var cacheLockScope = cacheLock.EnterScope();
        return memoryCache.GetOrCreate(TlsSettingKey, entry =>
        {
            // Settings are reread from the repository at most every three seconds, so a change can
            // take up to that long to apply.
            entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(3);
            return tlsSettingRepository.GetSettings();
        })!;
    }
}
