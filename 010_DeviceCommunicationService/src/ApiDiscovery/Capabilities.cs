/*
 * Bit flags ORed together by config discovery; each value is a distinct power of two.
 */
using System;

namespace DeviceCommunication.Service.ApiDiscovery
{
    [Flags]
    public enum Capabilities
    {
        Cert = 1,
        OidcSetup = 2,
        Ssh = 4,
        NetworkSettings = 8
    }
}
