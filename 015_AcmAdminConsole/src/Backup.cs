/*
 * Asks the running server over .NET Remoting IPC to back up its databases, and prints a message
 * instead when no proxy is obtained.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using WindowsClientApi.Common.IpcRemoteFacades.DatabaseBackup;
using WindowsClientApi.Common.IpcRemoteFacades.Acm;
using CA.Core.ApplicationSettings;


namespace AcmAdminConsole
{
    public static class Backup
    {
        public static void Execute()
        {
            const bool ensureSecurity = false;
            var ipcChannel = new IpcChannel();
            ChannelServices.RegisterChannel(ipcChannel, ensureSecurity);

            var acmIpcInterfaces = SettingsService.Get<IAcmServerIpcInterfaces>();
            // The endpoint URL comes from the registered IAcmServerIpcInterfaces setting, so
            // Program.RegisterSettings must have run first.
            var facade = (IDatabaseBackupFacade)Activator.GetObject(typeof(IDatabaseBackupFacade), acmIpcInterfaces.BackupInterface);

            if (facade == null)
            {
                Console.WriteLine("Failed to communicate with remote server.");
                return;
            }

            facade.BackupDatabases();
        }
    }
}
