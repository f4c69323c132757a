/*
 * Record grouping Dot1X settings: EAPOL version, EAP identity choice, common-name syntax, validity
 * days, and signing and verification thumbprints.
 */
using System.Collections.Generic;

namespace DeviceManagerServer.Domain.Certificate;

public record Dot1XSettings(int EapolVersion, Dot1XEapIdentityType EapIdentityType, string CustomEapIdentity, Dot1XCommonNameSyntax CommonNameSyntax, int ValidDays, CertificateThumbprint DefaultSigningThumbprint, List<CertificateThumbprint> VerificationThumbprint);
