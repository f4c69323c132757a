/*
 * Builds SOAP 1.2 request envelopes as strings, one static method per device operation, for
 * CertificateOnvifClient to post. The methods are pure: arguments go into the XML exactly as
 * given, and nothing is shared between calls. In these verbatim literals a doubled quote produces
 * one quote character. In the interpolated ones, any literal brace that is added must be written
 * doubled, or it is read as a placeholder.
 */
namespace DeviceManagerServer.DeviceCommunication.Service.Certificate;

public static class SoapRequests
{
    /// <summary>
    /// Takes no input, so every call returns the same text. ExtractCertificateIdentifier reads the
    /// CertificateStatus entries in the reply by the device and schema namespaces declared here.
    /// </summary>
    public static string GetGetCertificateStatus()
    {
        return
            @"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:tds=""http://www.onvif.org/ver10/device/wsdl""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:onvif=""http://www.onvif.org/ver10/schema""
    xmlns:tt=""http://www.onvif.org/ver10/schema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <tds:GetCertificatesStatus xmlns=""http://www.onvif.org/ver10/device/wsdl"" />
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// Enables TLS and sets the Admin, Operator and Viewer policies to Https. It lists six ECDHE
    /// cipher suites and names identity as the only server certificate, with empty CA and trusted
    /// lists. Changing any of these settings means editing this template.
    /// </summary>
    public static string GetSetWebServerTlsConfiguration(string identity)
    {
        return @$"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:aweb=""http://www.axis.com/vapix/ws/webserver""
    xmlns:acert=""http://www.axis.com/vapix/ws/cert""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <aweb:SetWebServerTlsConfiguration xmlns=""http://www.axis.com/vapix/ws/webserver"">
            <Configuration>
                <Tls>true</Tls>
                <aweb:ConnectionPolicies>
                    <aweb:Admin>Https</aweb:Admin>
                    <aweb:Operator>Https</aweb:Operator>
                    <aweb:Viewer>Https</aweb:Viewer>
                </aweb:ConnectionPolicies>
                <aweb:Ciphers>
                    <acert:Cipher>ECDHE-ECDSA-AES128-GCM-SHA256</acert:Cipher>
                    <acert:Cipher>ECDHE-RSA-AES128-GCM-SHA256</acert:Cipher>
                    <acert:Cipher>ECDHE-ECDSA-AES256-GCM-SHA384</acert:Cipher>
                    <acert:Cipher>ECDHE-RSA-AES256-GCM-SHA384</acert:Cipher>
                    <acert:Cipher>ECDHE-ECDSA-CHACHA20-POLY1305</acert:Cipher>
                    <acert:Cipher>ECDHE-RSA-CHACHA20-POLY1305</acert:Cipher>
                </aweb:Ciphers>
                <aweb:CertificateSet>
                    <acert:Certificates>
                        <acert:Id>{identity}</acert:Id>
                    </acert:Certificates>
                    <acert:CACertificates />
                    <acert:TrustedCertificates />
                </aweb:CertificateSet>
            </Configuration>
        </aweb:SetWebServerTlsConfiguration>
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// Wraps exactly one CA certificate. The client calls this once per chain member, so every
    /// certificate in a chain is sent under the same identity.
    /// </summary>
    public static string LoadCaCertificates(string identity, string certificateData)
    {
        return
            @$"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:tds=""http://www.onvif.org/ver10/device/wsdl""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:onvif=""http://www.onvif.org/ver10/schema""
    xmlns:tt=""http://www.onvif.org/ver10/schema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <tds:LoadCACertificates xmlns=""http://www.onvif.org/ver10/device/wsdl"">
            <CACertificate>
                <tt:CertificateID>{identity}</tt:CertificateID>
                <tt:Certificate>
                    <tt:Data>{certificateData}</tt:Data>
                </tt:Certificate>
            </CACertificate>
        </tds:LoadCACertificates>
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// The certificate and the key each go into their own Data element, so the private key travels
    /// in the request body as the caller encoded it.
    /// </summary>
    public static string LoadCertificateWithPrivateKey(string identity, string certificateData, string privateKey)
    {
        return
            @$"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:tds=""http://www.onvif.org/ver10/device/wsdl""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:onvif=""http://www.onvif.org/ver10/schema""
    xmlns:tt=""http://www.onvif.org/ver10/schema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <tds:LoadCertificateWithPrivateKey xmlns=""http://www.onvif.org/ver10/device/wsdl"">
            <CertificateWithPrivateKey>
                <tt:CertificateID>{identity}</tt:CertificateID>
                <tt:Certificate>
                    <tt:Data>{certificateData}</tt:Data>
                </tt:Certificate>
                <tt:PrivateKey>
                    <tt:Data>{privateKey}</tt:Data>
                </tt:PrivateKey>
            </CertificateWithPrivateKey>
        </tds:LoadCertificateWithPrivateKey>
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// Only CN gets a value; C, ST, L, O and OU are sent as empty elements. The Id set here is the
    /// identity that activation and deletion later take.
    /// </summary>
    public static string CreateCertificate2(string identity, string commonName, string notBefore, string notAfter)
    {
        return $@"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:acertificates=""http://www.axis.com/vapix/ws/certificates""
    xmlns:acert=""http://www.axis.com/vapix/ws/cert""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <acertificates:CreateCertificate2 xmlns=""http://www.axis.com/vapix/ws/certificates"">
            <acertificates:Id>{identity}</acertificates:Id>
            <acertificates:Subject>
                <acert:C />
                <acert:ST />
                <acert:L />
                <acert:O />
                <acert:OU />
                <acert:CN>{commonName}</acert:CN>
            </acertificates:Subject>
            <acertificates:ValidNotBefore>{notBefore}</acertificates:ValidNotBefore>
            <acertificates:ValidNotAfter>{notAfter}</acertificates:ValidNotAfter>
        </acertificates:CreateCertificate2>
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// Targets a single certificate, because the request carries exactly one CertificateID.
    /// </summary>
    public static string DeleteCertificate(string identity)
    {
        return
            $@"<SOAP-ENV:Envelope
    xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
    xmlns:xs=""http://www.w3.org/2001/XMLSchema""
    xmlns:tds=""http://www.onvif.org/ver10/device/wsdl""
    xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
    xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
    xmlns:onvif=""http://www.onvif.org/ver10/schema""
    xmlns:tt=""http://www.onvif.org/ver10/schema""
    xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
    <SOAP-ENV:Body>
        <tds:DeleteCertificates xmlns=""http://www.onvif.org/ver10/device/wsdl"">
            <CertificateID>{identity}</CertificateID>
        </tds:DeleteCertificates>
    </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }
}
