namespace DeviceCommunication.DeviceInteraction
{
    /// <summary>
    /// Where a device answers (host or host:port) and the credentials its calls are made with.
    /// </summary>
    public class DeviceConnectInfo
    {
        public DeviceConnectInfo(string address, string userName, string password)
        {
            Address = address;
            UserName = userName;
            Password = password;
        }

        public string Address { get; }
        public string UserName { get; }
        public string Password { get; }
    }
}
