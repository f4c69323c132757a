// Stand-in for the maker's CA.Core library: IDiscoveryDefaultValues, written from 006 that implements it.
using System;

namespace CA.Core.ApplicationSettings
{
    public interface IDiscoveryDefaultValues
    {
        int DefaultBonjourPort { get; }
        bool DefaultUseSsdpDiscovery { get; }
        bool DefaultUseBonjourDiscovery { get; }
        bool DefaultUseWebServicesDiscovery { get; }
        bool DefaultDiscoverAxisOnvifCameras { get; }
        string SsdpServerSearchTarget { get; }
        TimeSpan ErrorStatusRecheckInterval { get; }
        TimeSpan HttpStatusRecheckInterval { get; }
        TimeSpan MulticastRequestInterval { get; }
        bool UseMpeg4ForOnvifDevices { get; }
    }
}
