// Stand-in for the maker's WindowsClientApi library: AcmServerIpcInterfaces, written from its callers (server and console meet on these names).
namespace WindowsClientApi.Common.IpcRemoteFacades.Acm
{
    public class AcmServerIpcInterfaces : IAcmServerIpcInterfaces
    {
        public const string BackupInterfaceName = "DatabaseBackupFacade";

        public string PortName => "AcmServerIpc";

        public string BackupInterface => "ipc://" + PortName + "/" + BackupInterfaceName;
    }
}
