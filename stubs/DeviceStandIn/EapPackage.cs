// Stand-in for a network camera: reads an uploaded app package (.eap, a gzip'd tar) to learn its name and version.
using System.Formats.Tar;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace DeviceStandIn;

/// <summary>
/// What an app package says of itself: manifest.json (acapPackageConf.setup: appName, friendlyName, version,
/// embeddedSdkVersion; acapPackageConf.configuration.settingPage) or package.conf (APPNAME, PACKAGENAME,
/// APPMAJORVERSION.APPMINORVERSION.APPMICROVERSION, SETTINGSPAGEFILE).
/// </summary>
public sealed record EapPackage(string Name, string NiceName, string Version, string? SettingsPage, string? EmbeddedSdkVersion)
{
    /// <summary>Null when the upload is no readable package.</summary>
    public static EapPackage? Read(Stream stream)
    {
        try
        {
            using var gzip = new GZipStream(stream, CompressionMode.Decompress);
            using var tar = new TarReader(gzip);
            string? manifest = null, packageConf = null;
            while (tar.GetNextEntry() is { } entry)
            {
                var name = Path.GetFileName(entry.Name);
                if (entry.DataStream == null || name is not ("manifest.json" or "package.conf")) continue;
                using var reader = new StreamReader(entry.DataStream);
                if (name == "manifest.json") manifest = reader.ReadToEnd();
                else packageConf = reader.ReadToEnd();
            }
            return manifest != null ? FromManifest(manifest) : packageConf != null ? FromPackageConf(packageConf) : null;
        }
        catch (Exception e) when (e is InvalidDataException or FormatException or System.Text.Json.JsonException or EndOfStreamException)
        {
            return null;
        }
    }

    private static EapPackage? FromManifest(string json)
    {
        var conf = JsonNode.Parse(json)?["acapPackageConf"];
        var setup = conf?["setup"];
        var name = setup.Str("appName");
        var version = setup.Str("version");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(version)) return null;
        return new EapPackage(name, setup.Str("friendlyName") ?? name, version,
            conf?["configuration"].Str("settingPage"), setup.Str("embeddedSdkVersion"));
    }

    private static EapPackage? FromPackageConf(string text)
    {
        var values = Regex.Matches(text, "^\\s*([A-Z_]+)\\s*=\\s*\"?([^\"\\r\\n]*)\"?", RegexOptions.Multiline)
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        if (!values.TryGetValue("APPNAME", out var name) || name.Length == 0) return null;
        var version = string.Join(".", new[] { "APPMAJORVERSION", "APPMINORVERSION", "APPMICROVERSION" }
            .Select(k => values.GetValueOrDefault(k)).Where(v => !string.IsNullOrEmpty(v)));
        if (version.Length == 0) return null;
        return new EapPackage(name, values.GetValueOrDefault("PACKAGENAME") ?? name, version,
            values.GetValueOrDefault("SETTINGSPAGEFILE") is { Length: > 0 } page ? page : null, null);
    }
}
