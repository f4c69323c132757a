using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Param;

/// <summary>
/// A client for the device "http api" interface /axis-cgi/param.cgi.
/// </summary>
public interface IParamCgiClient
{
    /// <summary>
    /// Gets device parameters from param.cgi?action=list. Example request:
    /// http://[ip]/axis-cgi/param.cgi?action=list&group=root.StrictHttps
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="group">Parameter group to query (e.g., "root.StrictHttps.Enabled").</param>
    /// <param name="ct">>The cancellation token used to cancel the request.</param>
    /// <exception cref="Exception">Response does not match expected pattern defined by the device.</exception>
    /// <returns>List of DeviceParameters.</returns>
    Task<IEnumerable<DeviceParameter>> GetParametersAsync(ConnectInfo connectInfo, DeviceParameterGroupLabel group, CancellationToken ct);

    /// <summary>
    /// Gets device parameters from param.cgi using multiple groups for a more optimal request.
    /// 
    /// Returned data from device resembles the below example. List of DeviceParameters are parsed accordingly:
    /// 
    /// WIRELESS_STATUS=
    /// WIRELESS_CHANNELS=1,2,3,4,5,6,7,8,9,10,11,36,40,44,48,52,56,60,64,100,104,108,112,116,120
    /// WIRELESS_POWERSAVE_CAPABILITIES=True
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="groups">List of parameter groups to query (e.g., ["root.StrictHttps.Enabled", "root.IEEE8021X.CACert", "root.IEEE8021X.Authentication"]).</param>
    /// <param name="ct">>The cancellation token used to cancel the request.</param>
    /// <exception cref="Exception">Response does not match expected pattern defined by the device.</exception>
    /// <returns>List of DeviceParameters.</returns>
    Task<IEnumerable<DeviceParameter>> GetParametersAsync(ConnectInfo connectInfo, IEnumerable<DeviceParameterGroupLabel> groups, CancellationToken ct);

    /// <summary>
    /// Sets device parameters using param.cgi?action=update. Example URI:
    /// http://[ip]/axis-cgi/param.cgi?action=update&StrictHttps.Enabled=yes
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="parameters">List of device parameters with their new values.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    Task SetParametersAsync(ConnectInfo connectInfo, IEnumerable<DeviceParameter> parameters, CancellationToken ct);
}
