/*
 * Exposes the system report tool name, which ToolsProvider builds from AssemblyNames.
 */
namespace Admin.UI.Tools
{
    public interface IToolsProvider
    {
        string SystemReportToolName { get; }
    }
}
