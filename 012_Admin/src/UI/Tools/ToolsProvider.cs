using AdmConfig;

namespace Admin.UI.Tools
{
    public class ToolsProvider : IToolsProvider
    {
        /// <summary>
        /// The system report tool installed beside this program.
        /// </summary>
        public string SystemReportToolName => AssemblyNames.AdmSystemReport + ".exe";
    }
}
