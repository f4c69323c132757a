// Stand-in for the maker's CA.Core library: ILocations, written from 006 that implements it and the parts that read it.
namespace CA.Core.ApplicationSettings
{
    public interface ILocations
    {
        string ApplicationAssemblyDirectory { get; }
        string UnversionedServerApplicationPath { get; }
        string ServerDebugLogFolderPathCurrentVersion { get; }
        string InstallationDebugLogFolderPathCurrentVersion { get; }
        string FirmwareFilesFolderPath { get; }
    }
}
