using System;
using System.IO;
using System.Linq;
using AcmConfig.RegistryAccess;
using ProgramTests;
using Xunit;

namespace AdmAdminConsole.Tests
{
    /// <summary>015's commands run as `mono AdmAdminConsole.exe ...`.</summary>
    public class ConsoleCommandTests
    {
        /// <summary>
        /// Exit code every failing command must end with.
        /// </summary>
        private const int ReturnError = 255;
        private static readonly string Console = Programs.Path("015_AcmAdminConsole", "AdmAdminConsole.exe");

        [Theory]
        [InlineData("-help")]
        [InlineData("")]
        public void Help_or_no_command_prints_the_usage(string arguments)
        {
            // An empty argument list prints the same usage as -help and exits 0.
            var run = Programs.Run(Console, arguments);

            Assert.Equal(0, run.ExitCode);
            Assert.StartsWith("AdmAdminConsole [options]", run.Output);
            Assert.Contains("-backupdir=<folder>\t\tSets the folder", run.Output);
        }

        [Theory]
        [InlineData("-nosuchcommand", "Error: Unknown option 'nosuchcommand'.")]
        [InlineData("-telemetry=yes", "Error: Could not set Telemetry.")]
        [InlineData("-port=high", "Error: Could not set port.")]
        [InlineData("-proxyport=none", "Error: Could not set proxy port.")]
        [InlineData("-waitAndStartProcess=tool.exe", "Error: Invalid argument length.")]
        public void A_command_that_cannot_run_ends_in_its_error(string arguments, string error)
        {
            var run = Programs.Run(Console, arguments);

            Assert.Equal(ReturnError, run.ExitCode);
            // The error text goes to standard error and is compared after trimming the line end.
            Assert.Equal(error, run.Error.Trim());
        }

        [Theory]
        [InlineData("-telemetry=false", "Telemetry", "False")]
        [InlineData("-port=55100", "PortNumberBase", "55100")]
        [InlineData("\"-name=lab server\"", "ServerFriendlyName", "lab server")]
        [InlineData("-disableproxy", "ProxyType", "0")]
        [InlineData("-manualproxy", "ProxyType", "1")]
        [InlineData("-internetoptionproxy", "ProxyType", "2")]
        [InlineData("-proxyaddress=proxy.lab", "ProxyHost", "proxy.lab")]
        [InlineData("-proxyport=3128", "ProxyPort", "3128")]
        [InlineData("-proxyusername=alice", "ProxyUsername", "alice")]
        [InlineData("-proxypassword=s3cret", "ProxyPassword", "s3cret")]
        [InlineData("-bypassproxy=true", "ProxyBypassLocals", "True")]
        [InlineData("\"-bypassproxyaddresses=10.0.0.1;lab.local\"", "ProxyExceptions", "10.0.0.1;lab.local")]
        [InlineData("-backupcount=7", "BackupCount", "7")]
        [InlineData("-backupdir=/tmp/adm-console-backups", "BackupDirectory", "/tmp/adm-console-backups")]
        public void A_setting_command_stores_what_the_server_settings_read(string arguments, string setting, string expected)
        {
            // The lock is held while the setting is written and then read back from the stored
            // server settings.
            using (new MachineLock())
            {
                var run = Programs.Run(Console, arguments);

                // The getter is found by name ("Get" + setting). Convert.ToString makes booleans
                // "True"/"False" and numbers plain text for comparison.
                var stored = typeof(ServerRegistryAccessor).GetMethod("Get" + setting).Invoke(new ServerRegistryAccessor(false), null);
                Assert.Equal(0, run.ExitCode);
                Assert.Equal(expected, Convert.ToString(stored));
            }
        }

        [Fact]
        public void Backup_asks_the_running_server_to_copy_its_databases()
        {
            using (new MachineLock())
            using (var server = new ForegroundServer())
            {
                // A unique folder keeps runs apart, and it is deleted at the end.
                var backupDir = Path.Combine(Path.GetTempPath(), "adm-console-tests-" + Guid.NewGuid().ToString("N"));
                // The file is placed beside the server executable so the backup has a database to
                // copy.
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(server.ExePath), "ADM_LOGS.FDB"), "log database");
                Assert.Equal(0, Programs.Run(Console, "-backupdir=" + backupDir).ExitCode);

                var run = Programs.Run(Console, "-backup");

                Assert.Equal(0, run.ExitCode);
                // One backup must create exactly one subfolder.
                var backup = Directory.GetDirectories(backupDir).Single();
                Assert.Equal("log database", File.ReadAllText(Path.Combine(backup, "ADM_LOGS.FDB")));
                Directory.Delete(backupDir, true);
            }
        }

        [Fact]
        public void Backup_without_a_running_server_fails()
        {
            using (new MachineLock())
            {
                // "-b" is the short form of -backup.
                var run = Programs.Run(Console, "-b");

                Assert.Equal(ReturnError, run.ExitCode);
                Assert.StartsWith("Error: Backup failed. Could not contact ADM server", run.Error);
            }
        }

        [Fact]
        public void WaitAndStartProcess_starts_the_program_with_its_arguments()
        {
            var file = Path.Combine(Path.GetTempPath(), "adm-console-started-" + Guid.NewGuid().ToString("N"));

            // The pipe separates program and argument. The quotes keep both as one console
            // argument.
            var run = Programs.Run(Console, $"\"-waitAndStartProcess=/bin/touch|{file}\"");

            Assert.Equal(0, run.ExitCode);
            // The process starts detached, so the test polls for up to 10 seconds for its side
            // effect.
            Assert.True(SpinWaitFor(() => File.Exists(file)));
            File.Delete(file);
        }

        [Theory]
        [InlineData("-stop")]
        public void Service_commands_reach_the_service_manager_that_Mono_lacks(string arguments)
        {
            var run = Programs.Run(Console, arguments);

            Assert.NotEqual(0, run.ExitCode);
            // Under Mono the service commands fail inside ServiceController.GetServices.
            Assert.Contains("ServiceController.GetServices", run.Error);
        }

        private static bool SpinWaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 10 seconds, then checks once more so a late success
            // still counts.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                System.Threading.Thread.Sleep(50);
            }

            return condition();
        }
    }
}
