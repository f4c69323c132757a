// Stand-in for the maker's Server library: IDatabaseBackupFacadeConfiguration, written from its callers.
namespace Server.Common.DatabaseHandling
{
    public interface IDatabaseBackupFacadeConfiguration
    {
        string InterfaceName { get; }
    }
}
