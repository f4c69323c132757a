namespace AcmConfig.ApplicationSettings
{
    /// <summary>
    /// Names of the system-wide events that ask the running admin and client programs to close.
    /// </summary>
    public static class AcmIpcInfo
    {
        public const string GlobalAdminShutdownEventName = @"Global\AdmAdminShutdown";
        public const string GlobalClientShutdownEventName = @"Global\AdmClientShutdown";
    }
}
