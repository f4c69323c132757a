namespace AdmConfig
{
    /// <summary>
    /// Specify the assembly names required by ADM from AdmConfig.
    /// </summary>
    public static class AssemblyNames
    {
        /// <summary>
        /// These constants must match the actual assembly names, because other code refers to the
        /// assemblies through these strings.
        /// </summary>
        public const string AdmAdmin = "AdmAdmin";
        public const string AdmAdminConsole = "AdmAdminConsole";
        public const string AdmClient = "AdmClient";
        public const string AdmConfig = "AdmConfig";
        public const string AdmService = "AdmService";
        public const string AdmSystemReport = "AdmSystemReport";
    }
}
