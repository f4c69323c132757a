// Stand-in for the maker's WindowsClientApi library: IAcmServerIpcInterfaces, written from its callers.
namespace WindowsClientApi.Common.IpcRemoteFacades.Acm
{
    public interface IAcmServerIpcInterfaces
    {
        /// <summary>The ipc:// address of the server's database backup facade.</summary>
        string BackupInterface { get; }
    }
}
