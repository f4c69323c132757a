/*
 * Builds a read-only view of TLS settings for clients from the domain TlsSettings. The constructor
 * turns the common-name syntax enum into a lowercase string and unwraps thumbprint values into
 * plain strings, so the response holds no domain types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Controllers.Response
{
    public class TlsSettingsResponse
    {
        private const string TlsCommonNameSyntaxIp = "ip";
        private const string TlsCommonNameSyntaxFqdn = "fqdn";
        
        public TlsSettingsResponse(TlsSettings settings)
        {
            // Throws ArgumentOutOfRangeException for any syntax other than Ip or Fqdn, so an enum
            // member without a matching string here fails construction.
            var commonNameSyntaxStr = settings.CommonNameSyntax switch
            {
                TlsCommonNameSyntax.Ip => TlsCommonNameSyntaxIp,
                TlsCommonNameSyntax.Fqdn => TlsCommonNameSyntaxFqdn,
                _ => throw new ArgumentOutOfRangeException(nameof(settings), settings, null)
            };

            IgnoreCertificateValidation = settings.IgnoreCertificateValidation;
            CommonNameSyntax = commonNameSyntaxStr;
            ValidDays = settings.ValidDays;
            // Stays null when no default signing thumbprint is set.
            DefaultSigningThumbprint = settings.DefaultSigningThumbprint?.Value;
            VerificationThumbprint = settings.VerificationThumbprint.Select(t => t.Value).ToList();
        }
        
        public bool IgnoreCertificateValidation { get; }
        public string CommonNameSyntax { get; }
        public int ValidDays { get; }
        public string? DefaultSigningThumbprint { get; }
        public List<string> VerificationThumbprint { get; }
    }
}
