// Stand-in for a network camera: the /vapix/services SOAP calls (certificates, web server TLS, 802.1X).
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace DeviceStandIn;

public static class SoapServices
{
    private static readonly XNamespace Env = "http://www.w3.org/2003/05/soap-envelope";
    private static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
    private static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
    private static readonly XNamespace Aweb = "http://www.axis.com/vapix/ws/webserver";
    private static readonly XNamespace Acertificates = "http://www.axis.com/vapix/ws/certificates";
    private static readonly XNamespace Ter = "http://www.onvif.org/ver10/error";

    public static async Task HandleAsync(HttpContext ctx, DeviceState s)
    {
        XElement? operation;
        try
        {
            var doc = XDocument.Parse(await Http.BodyAsync(ctx));
            operation = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault();
        }
        catch (XmlException e)
        {
            await Write(ctx, Fault("Sender", "WellFormed", "The request is not XML: " + e.Message));
            return;
        }
        if (operation == null)
        {
            await Write(ctx, Fault("Sender", "MissingBody", "The envelope has no body"));
            return;
        }

        (int Status, XElement Body) answer;
        lock (s.Lock)
        {
            answer = operation.Name.LocalName switch
            {
                "GetCertificatesStatus" => Ok(new XElement(Tds + "GetCertificatesStatusResponse",
                    s.Certificates.Keys.Select(id => new XElement(Tds + "CertificateStatus",
                        new XElement(Tt + "CertificateID", id),
                        new XElement(Tt + "Status", id == s.TlsCertificateId ? "true" : "false"))))),
                "SetWebServerTlsConfiguration" => SetTls(s, operation),
                "LoadCACertificates" => LoadCa(s, operation),
                "LoadCertificateWithPrivateKey" => LoadWithKey(s, operation),
                "CreateCertificate2" => Create(s, operation),
                "DeleteCertificates" => Delete(s, operation),
                "SetDot1XConfiguration" => SetDot1X(s, operation),
                var other => Fault("Sender", "ActionNotSupported", $"{other} is not supported by this device"),
            };
        }
        await Write(ctx, answer);
    }

    private static IEnumerable<XElement> All(XElement e, string localName) => e.Descendants().Where(x => x.Name.LocalName == localName);

    private static string? Value(XElement e, string localName) => All(e, localName).FirstOrDefault()?.Value.Trim();

    private static (int, XElement) Ok(XElement body) => (200, body);

    private static (int, XElement) Fault(string code, string subcode, string reason) =>
        (code == "Sender" ? 400 : 500, new XElement(Env + "Fault",
            new XElement(Env + "Code", new XElement(Env + "Value", "env:" + code),
                new XElement(Env + "Subcode", new XElement(Env + "Value", "ter:" + subcode))),
            new XElement(Env + "Reason", new XElement(Env + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)),
            new XElement(Env + "Detail", new XElement(Ter + subcode, reason))));

    private static async Task Write(HttpContext ctx, (int Status, XElement Body) answer)
    {
        var envelope = new XElement(Env + "Envelope",
            new XAttribute(XNamespace.Xmlns + "env", Env), new XAttribute(XNamespace.Xmlns + "tds", Tds),
            new XAttribute(XNamespace.Xmlns + "tt", Tt), new XAttribute(XNamespace.Xmlns + "ter", Ter),
            new XElement(Env + "Body", answer.Body));
        await Http.Text(ctx, new XDocument(new XDeclaration("1.0", "UTF-8", null), envelope).Declaration + envelope.ToString(),
            answer.Status, "application/soap+xml; charset=utf-8");
    }

    private static (int, XElement) SetTls(DeviceState s, XElement op)
    {
        var id = Value(op, "Id");
        var tls = Value(op, "Tls") == "true";
        if (tls && (id == null || !s.Certificates.ContainsKey(id)))
            return Fault("Sender", "CertificateNotFound", $"No certificate with id {id}");
        if (tls && s.Certificates[id!].Key == null)
            return Fault("Sender", "NoPrivateKey", $"Certificate {id} has no private key on the device");
        s.TlsCertificateId = tls ? id : null;
        Console.WriteLine($"[{s.Options.Name}] web server TLS {(tls ? "on with " + id : "off")}");
        return Ok(new XElement(Aweb + "SetWebServerTlsConfigurationResponse"));
    }

    private static (int, XElement) LoadCa(DeviceState s, XElement op)
    {
        foreach (var ca in All(op, "CACertificate"))
        {
            var id = Value(ca, "CertificateID");
            var cert = Certificates.Load(Value(ca, "Data"));
            if (string.IsNullOrEmpty(id)) return Fault("Sender", "InvalidArgVal", "CertificateID is required");
            if (cert == null) return Fault("Sender", "BadCertificate", $"{id} is not a certificate");
            if (s.CaCertificates.ContainsKey(id)) return Fault("Sender", "CertificateIDAlreadyExists", $"CA certificate {id} exists");
            s.CaCertificates[id] = cert.ExportCertificatePem();
            Console.WriteLine($"[{s.Options.Name}] CA certificate {id} loaded ({cert.Subject})");
        }
        return Ok(new XElement(Tds + "LoadCACertificatesResponse"));
    }

    private static (int, XElement) LoadWithKey(DeviceState s, XElement op)
    {
        foreach (var item in All(op, "CertificateWithPrivateKey"))
        {
            var certificateData = item.Elements().FirstOrDefault(e => e.Name.LocalName == "Certificate");
            var keyData = item.Elements().FirstOrDefault(e => e.Name.LocalName == "PrivateKey");
            var error = ConfigRest.AddCertificateWithKey(s, Value(item, "CertificateID"),
                certificateData == null ? null : Value(certificateData, "Data"), keyData == null ? null : Value(keyData, "Data"));
            if (error != null) return Fault("Sender", error.EndsWith("exists") ? "CertificateIDAlreadyExists" : "BadCertificate", error);
        }
        return Ok(new XElement(Tds + "LoadCertificateWithPrivateKeyResponse"));
    }

    private static (int, XElement) Create(DeviceState s, XElement op)
    {
        var id = Value(op, "Id");
        if (string.IsNullOrEmpty(id)) return Fault("Sender", "InvalidArgVal", "Id is required");
        if (s.Certificates.ContainsKey(id)) return Fault("Sender", "CertificateIDAlreadyExists", $"Certificate {id} exists");
        var cn = Value(op, "CN");
        var notBefore = ParseTime(Value(op, "ValidNotBefore")) ?? DateTimeOffset.UtcNow;
        var notAfter = ParseTime(Value(op, "ValidNotAfter")) ?? notBefore.AddYears(1);
        if (notAfter <= notBefore) return Fault("Sender", "InvalidArgVal", "ValidNotAfter must be after ValidNotBefore");
        var (cert, key) = Certificates.CreateSelfSigned(string.IsNullOrEmpty(cn) ? id : "CN=" + cn, notBefore, notAfter);
        s.Certificates[id] = new StoredCertificate { Alias = id, Certificate = cert, Key = key };
        Console.WriteLine($"[{s.Options.Name}] certificate {id} created ({cert.Subject})");
        return Ok(new XElement(Acertificates + "CreateCertificate2Response",
            new XElement(Acertificates + "Id", id), new XElement(Acertificates + "Certificate", Convert.ToBase64String(cert.RawData))));
    }

    private static DateTimeOffset? ParseTime(string? text) =>
        DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t) ? t : null;

    private static (int, XElement) Delete(DeviceState s, XElement op)
    {
        var ids = All(op, "CertificateID").Select(e => e.Value.Trim()).ToList();
        var missing = ids.Where(id => !s.Certificates.ContainsKey(id)).ToList();
        if (missing.Count > 0) return Fault("Sender", "CertificateNotFound", "No certificate " + string.Join(", ", missing));
        var inUse = ids.Where(id => id == s.TlsCertificateId || id == s.Dot1X?.ClientCertificateId).ToList();
        if (inUse.Count > 0) return Fault("Sender", "CertificateInUse", "Certificate in use: " + string.Join(", ", inUse));
        foreach (var id in ids) s.Certificates.Remove(id);
        Console.WriteLine($"[{s.Options.Name}] certificates deleted: {string.Join(", ", ids)}");
        return Ok(new XElement(Tds + "DeleteCertificatesResponse"));
    }

    private static (int, XElement) SetDot1X(DeviceState s, XElement op)
    {
        var config = new Dot1XConfiguration
        {
            CaCertificateIds = All(op, "CACertificateID").Select(e => e.Value.Trim()).ToList(),
            ClientCertificateId = All(op, "TLSConfiguration").Select(t => Value(t, "CertificateID")).FirstOrDefault() ?? "",
        };
        var missingCa = config.CaCertificateIds.Where(id => !s.CaCertificates.ContainsKey(id)).ToList();
        if (missingCa.Count > 0) return Fault("Sender", "CertificateNotFound", "No CA certificate " + string.Join(", ", missingCa));
        if (!s.Certificates.TryGetValue(config.ClientCertificateId, out var client) || client.Key == null)
            return Fault("Sender", "CertificateNotFound", $"No client certificate with key {config.ClientCertificateId}");
        s.Dot1X = config;
        Console.WriteLine($"[{s.Options.Name}] 802.1X: client {config.ClientCertificateId}, CAs {string.Join(", ", config.CaCertificateIds)}");
        return Ok(new XElement(Tds + "SetDot1XConfigurationResponse"));
    }
}
