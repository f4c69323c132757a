namespace Admin.Process
{
    /// <summary>
    /// What the program does once started; the last field of the startupOptions argument.
    /// </summary>
    public enum StartupOption
    {
        Normal,
        MaintainDatabase
    }
}
