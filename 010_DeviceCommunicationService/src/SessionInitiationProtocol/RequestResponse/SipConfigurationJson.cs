/*
 * SIP configuration settings in the JSON shape shared by the read reply and the set request, with
 * small classes for STUN servers, TURN servers and name/value attributes. Keys are fixed by
 * attributes, so renaming a property leaves the wire format unchanged.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public class SipConfigurationJson
{
    [JsonPropertyName("SIPEnabled")] public bool SipEnabled { get; set; }

    [JsonPropertyName("SIPPort")] public int SipPort { get; set; }

    [JsonPropertyName("SIPTLSPort")] public int SipTlsPort { get; set; }

    [JsonPropertyName("STUNEnabled")] public bool StunEnabled { get; set; }

    /// <summary>
    /// Stays null unless it is set or present in the JSON; each STUN entry carries only a server
    /// string.
    /// </summary>
    [JsonPropertyName("STUNServers")]
    public List<SipConfigurationStunServerJson> StunServers { get; set; }

    [JsonPropertyName("TURNEnabled")] public bool TurnEnabled { get; set; }

    /// <summary>
    /// Each TURN entry adds a username and password to the server string.
    /// </summary>
    [JsonPropertyName("TURNServers")]
    public List<SipConfigurationTurnServerJson> TurnServers { get; set; }

    [JsonPropertyName("ICEEnabled")] public bool IceEnabled { get; set; }

    [JsonPropertyName("AllowIncomingCalls")]
    public bool AllowIncomingCalls { get; set; }

    /// <summary>
    /// Free-form name/value pairs, both held as strings.
    /// </summary>
    [JsonPropertyName("Attribute")] public List<SipConfigurationAttributeJson> Attribute { get; set; }

    /// <summary>
    /// Integer keys missing from the JSON leave their properties at 0. Under default serializer
    /// options a 0 is still written back, not omitted.
    /// </summary>
    [JsonPropertyName("RTPStartPort")] public int RtpStartPort { get; set; }

    [JsonPropertyName("CallingTimeout")] public int CallingTimeout { get; set; }

    [JsonPropertyName("AnsweringTimeout")] public int AnsweringTimeout { get; set; }
}

public class SipConfigurationStunServerJson
{
    [JsonPropertyName("Server")] public string Server { get; set; }
}

public class SipConfigurationTurnServerJson
{
    [JsonPropertyName("Server")] public string Server { get; set; }

    [JsonPropertyName("Username")] public string UserName { get; set; }

    [JsonPropertyName("Password")] public string Password { get; set; }
}

public class SipConfigurationAttributeJson
{
    [JsonPropertyName("Name")] public string Name { get; set; }

    [JsonPropertyName("Value")] public string Value { get; set; }
}
