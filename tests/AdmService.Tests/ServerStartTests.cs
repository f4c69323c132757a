using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using AcmConfig.RegistryAccess;
using ProgramTests;
using WindowsClientApi.Common.IpcRemoteFacades.Acm;
using WindowsClientApi.Common.IpcRemoteFacades.DatabaseBackup;
using Xunit;

namespace AdmService.Tests
{
    /// <summary>001's Main, started by Mono outside a service host and by mono-service.</summary>
    public class ServerStartTests
    {
        private static readonly Lazy<bool> ClientChannel = new Lazy<bool>(() =>
        {
            ChannelServices.RegisterChannel(new IpcChannel(), false);
            return true;
        });

        [Fact]
        public void Main_publishes_the_backup_facade_that_copies_the_databases()
        {
            using (new MachineLock())
            using (var server = new ForegroundServer())
            {
                var backupDir = Path.Combine(Path.GetTempPath(), "adm-service-tests-" + Guid.NewGuid().ToString("N"));
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(server.ExePath), "ADM.FDB"), "main database");
                new ServerRegistryAccessor(true).SetBackupDirectory(backupDir);
                _ = ClientChannel.Value;

                var facade = (IDatabaseBackupFacade)Activator.GetObject(typeof(IDatabaseBackupFacade), new AcmServerIpcInterfaces().BackupInterface);
                facade.BackupDatabases();

                var backup = Directory.GetDirectories(backupDir).Single();
                Assert.Equal("main database", File.ReadAllText(Path.Combine(backup, "ADM.FDB")));
                Directory.Delete(backupDir, true);
            }
        }

        [Fact]
        public void Under_mono_service_the_start_goes_as_far_as_RequestAdditionalTime()
        {
            var exe = Programs.Path("001_AcmService", "AdmService.exe");
            var lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lock");
            var host = Programs.StartInfo(exe, "");
            host.FileName = "mono-service";
            host.Arguments = $"--no-daemon -l:\"{lockFile}\" AdmService.exe";

            using (var process = System.Diagnostics.Process.Start(host))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                Assert.Contains("ADM Service is starting", output);
                Assert.Contains("RequestAdditionalTime", output);
                Assert.NotEqual(0, process.ExitCode);
            }
        }
    }
}
