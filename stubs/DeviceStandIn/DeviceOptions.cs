// Stand-in for a network camera: its command line (address, port, identity, firmware, credentials).
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DeviceStandIn;

/// <summary>Everything the stand-in device is told on its command line; its state starts from these.</summary>
public sealed class DeviceOptions
{
    public IPAddress Address { get; private set; } = IPAddress.Loopback;
    public int Port { get; private set; } = 8080;
    public int HttpsPort { get; private set; }
    public string Serial { get; private set; } = "";
    public string Mac { get; private set; } = "";
    public string Model { get; private set; } = "M1000";
    public string ProductType { get; private set; } = "Network Camera";
    public string Brand { get; private set; } = "StandIn";
    public string Firmware { get; private set; } = "11.11.0";
    public string Name { get; private set; } = "";
    public string User { get; private set; } = "root";
    public string Password { get; private set; } = "pass";
    public string Auth { get; private set; } = "digest";
    public bool FactoryDefault { get; private set; }
    public bool StrictSecurityMode { get; private set; }
    public bool Sip { get; private set; }
    public string EmbeddedDevelopmentVersion { get; private set; } = "3.5";
    public IPAddress? LinkLocal { get; private set; }
    public bool Mdns { get; private set; } = true;

    public static DeviceOptions Parse(string[] args)
    {
        var o = new DeviceOptions();
        for (var i = 0; i < args.Length; i++)
        {
            var key = args[i];
            string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{key} needs a value");
            switch (key)
            {
                case "--ip": o.Address = IPAddress.Parse(Next()); break;
                case "--port": o.Port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                case "--https-port": o.HttpsPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                case "--serial": o.Serial = Next().ToUpperInvariant(); break;
                case "--mac": o.Mac = Next(); break;
                case "--model": o.Model = Next(); break;
                case "--product-type": o.ProductType = Next(); break;
                case "--brand": o.Brand = Next(); break;
                case "--firmware": o.Firmware = Next(); break;
                case "--name": o.Name = Next(); break;
                case "--user": o.User = Next(); break;
                case "--password": o.Password = Next(); break;
                case "--auth": o.Auth = Next().ToLowerInvariant(); break;
                case "--factory-default": o.FactoryDefault = true; break;
                case "--strict-security-mode": o.StrictSecurityMode = true; break;
                case "--sip": o.Sip = true; break;
                case "--embedded-development-version": o.EmbeddedDevelopmentVersion = Next(); break;
                case "--link-local": o.LinkLocal = IPAddress.Parse(Next()); break;
                case "--no-mdns": o.Mdns = false; break;
                default: throw new ArgumentException($"unknown option {key}");
            }
        }

        if (o.Auth is not ("digest" or "basic")) throw new ArgumentException("--auth is digest or basic");
        if (o.Serial.Length == 0)
        {
            // No serial given: one is made from the address and port, so two stand-ins differ.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{o.Address}:{o.Port}"));
            o.Serial = "02" + Convert.ToHexString(hash, 0, 5);
        }

        // The serial number is the hardware address when it has the form of one.
        var macHex = new string((o.Mac.Length > 0 ? o.Mac : o.Serial).Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        if (macHex.Length != 12) throw new ArgumentException("--mac (or --serial) must hold 12 hex digits");
        o.Mac = string.Join(":", Enumerable.Range(0, 6).Select(b => macHex.Substring(b * 2, 2)));
        if (o.Name.Length == 0) o.Name = $"{o.Brand} {o.Model} - {macHex}";
        // IPv4 link-local address (169.254/16) made from the last two bytes of the hardware address.
        o.LinkLocal ??= new IPAddress(new byte[]
        {
            169, 254, (byte)Math.Clamp(Convert.ToInt32(macHex.Substring(8, 2), 16), 1, 254),
            Convert.ToByte(macHex.Substring(10, 2), 16)
        });
        return o;
    }

    public string MacHex => Mac.Replace(":", "");
}
