/*
 * Turns a device's nullable strict security mode flag into two booleans for clients.
 */
namespace DeviceManagerServer.Controllers.Response
{
    public class StrictSecurityModeStatusResponse
    {
        public bool IsSupported { get; set; }
        public bool IsEnabled { get; set; }
    }

    public static class StrictSecurityModeStatusResponseExtensions
    {
        /// <summary>
        /// A null IsEnabled reports unsupported with IsEnabled false; true gives supported and
        /// enabled, and false gives supported but disabled.
        /// </summary>
        public static StrictSecurityModeStatusResponse ToStrictSecurityModeStatusResponse(this Models.Entities.DeviceStrictSecurityMode strictSecurityMode)
        {
            return new StrictSecurityModeStatusResponse
            {
                IsSupported = strictSecurityMode.IsEnabled.HasValue,
                IsEnabled = strictSecurityMode.IsEnabled ?? false
            };
        }
    }
}
