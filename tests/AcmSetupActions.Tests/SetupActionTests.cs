/*
 * Runs the AcmSetupActions program as a separate process through Programs.Run for each verb and
 * checks its exit code and logged output. The verbs covered are argument checking, the registry
 * upgrade, waiting for a named program to end, killing a program by its path, writing a
 * scheduled-task XML, and reaching the service calls. For verbs that act on running programs,
 * StartCopyOfSleep copies /bin/sleep under the wanted name so that a real process with that name
 * exists. Disposing the returned Sleeper kills that name, waits for the shell and deletes the
 * copy's folder. The tests need sh, chmod and /bin/sleep.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ProgramTests;
using Xunit;

namespace AcmSetupActions.Tests
{
    /// <summary>014's verbs run as `mono AcmSetupActions.exe ...`.</summary>
    public class SetupActionTests
    {
        /// <summary>
        /// The program under test is located by Programs.Path from its folder and file name, and
        /// every test starts it as a new process.
        /// </summary>
        private static readonly string Actions = Programs.Path("014_AcmSetupActions", "AcmSetupActions.exe");

        /// <summary>
        /// Each row pairs an argument line with an exit code and a text the program must log. The
        /// empty row runs it with no arguments at all. An unknown verb exits with 0, so only the
        /// logged message tells that row apart from a success.
        /// </summary>
        [Theory]
        [InlineData("", 1, "No arguments into SetupActions")]
        [InlineData("NoSuchAction", 0, "Unknown argument to SetupActions: 'NoSuchAction'")]
        [InlineData("KillAuxiliaryService", 1, "Wrong number of arguments specified for KillAuxiliaryService")]
        [InlineData("InstallService", 1, "No arguments for service path into SetupActions")]
        [InlineData("AutoStart Add OnlyTask", 1, "Invalid arguments specified for auto start")]
        public void Arguments_are_checked_before_any_action(string arguments, int exitCode, string logged)
        {
            var run = Programs.Run(Actions, arguments);

            Assert.Equal(exitCode, run.ExitCode);
            Assert.Contains(logged, run.Output);
        }

        [Fact]
        public void InstallOrUpgradeServerRegistry_runs_the_upgrade_through_the_container()
        {
            // Only the exit code is checked here; nothing the upgrade writes is inspected.
            var run = Programs.Run(Actions, "InstallOrUpgradeServerRegistry");

            Assert.Equal(0, run.ExitCode);
        }

        [Theory]
        [InlineData("ExitAdmin", "AdmAdmin")]
        public void Exit_waits_until_the_program_has_ended(string action, string program)
        {
            // The copy carries the name the verb waits for and sleeps for 2 seconds, so it ends on
            // its own. The test then requires exit code 0 and no process left under that name.
            using (StartCopyOfSleep(program, 2))
            {
                var watch = Stopwatch.StartNew();

                var run = Programs.Run(Actions, action);

                Assert.Equal(0, run.ExitCode);
                Assert.Empty(Process.GetProcessesByName(program));
                // The 30-second bound catches a verb that hangs, and it leaves ample room over the
                // 2-second sleep.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
            }
        }

        [Fact]
        public void KillAuxiliaryService_kills_the_program_at_that_path()
        {
            // A random five-digit suffix keeps the name from matching any other process on the
            // machine, because both the kill and the check go by process name.
            var name = "aux" + new Random().Next(10000, 99999);
            using (var sleeper = StartCopyOfSleep(name, 300))
            {
                var run = Programs.Run(Actions, $"KillAuxiliaryService \"{sleeper.Path}\"");

                // Mono's WaitForExit does not wait for a process that is not the caller's child, so on a busy
                // machine the check after the kill can still see the program and the run ends with exit code 1:
                // the kill of the program at that path is what is checked.
                Assert.Contains($"Kill process: {name} with Id:", run.Output);
                // Polls for up to 5 seconds until no process by that name is left, rather than
                // relying on the run's exit code.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => Process.GetProcessesByName(name).Length == 0, TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public void AutoStart_Add_writes_the_logon_task_and_hands_it_to_schtasks()
        {
            // The program file need not exist, since its path is only written into the task XML.
            var program = Path.Combine(Path.GetTempPath(), "Tools", "Tray.exe");

            var run = Programs.Run(Actions, $"AutoStart Add TrayTask \"{program}\"");

            // schtasks.exe is not on this machine: the start fails after the task XML is written.
            Assert.Equal(1, run.ExitCode);
            // Group 1 is the quoted path after /XML in the schtasks command line the program logs;
            // that path names the task file it wrote.
            var taskFile = Regex.Match(run.Output, "/CREATE /TN \"TrayTask\" /XML \"([^\"]+)\"").Groups[1].Value;
            var task = File.ReadAllText(taskFile);
            // The task XML declares UTF-16, so the file is written in it.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(taskFile).Take(2));
            // The text was already read into memory, so the file is deleted before the content
            // checks and is gone even if one of them fails.
            File.Delete(taskFile);
            Assert.Contains($"<Command>{program}</Command>", task);
            // No arguments followed the program path, so the element is empty; the working
            // directory expected next is the program's folder, the temp folder's Tools.
            Assert.Contains("<Arguments></Arguments>", task);
            Assert.Contains($"<WorkingDirectory>{Path.GetDirectoryName(program)}</WorkingDirectory>", task);
        }

        [Theory]
        [InlineData("InstallService /tmp/AdmService.exe true")]
        public void Service_actions_reach_the_service_manager_and_installer_that_Mono_lacks(string arguments)
        {
            var run = Programs.Run(Actions, arguments);

            // Exit code 1 together with NotImplementedException shows that the arguments passed
            // their checks and the run got as far as the service call.
            Assert.Equal(1, run.ExitCode);
            Assert.Contains("An unexpected error occured: System.NotImplementedException", run.Output);
        }

        /// <summary>A copy of sleep under the given name, started by a shell that reaps it when it ends.</summary>
        private static Sleeper StartCopyOfSleep(string name, int seconds)
        {
            // A new GUID-named folder per call keeps copies apart; the file name inside it is what
            // the process is known by.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.Copy("/bin/sleep", path);
            // The shell makes the copy executable and runs it in the foreground, so the shell
            // stays its parent and reaps it. The trailing true gives the shell exit status 0 even
            // when the sleeper is killed.
            var shell = Process.Start(new ProcessStartInfo("sh", $"-c \"chmod +x '{path}'; '{path}' {seconds}; true\"") { UseShellExecute = false });
            var deadline = DateTime.UtcNow.AddSeconds(5);
            // Waits up to 5 seconds, in 50 ms steps, until a process with that name shows up.
            // After the deadline it returns anyway without failing.
            while (Process.GetProcessesByName(name).Length == 0 && DateTime.UtcNow < deadline)
            {
                System.Threading.Thread.Sleep(50);
            }

            return new Sleeper(path, shell);
        }

        /// <summary>
        /// Owns the shell that started the sleeper and the sleeper's path; Dispose ends both and
        /// removes the folder.
        /// </summary>
        private sealed class Sleeper : IDisposable
        {
            private readonly Process shell;

            public Sleeper(string path, Process shell)
            {
                Path = path;
                this.shell = shell;
            }

            public string Path { get; }

            public void Dispose()
            {
                // Kills every process with the copy's file name, not just the one this helper
                // started.
                foreach (var process in Process.GetProcessesByName(System.IO.Path.GetFileName(Path)))
                {
                    process.Kill();
                }

                // Waits at most 5 seconds for the shell to reap its killed child, then deletes the
                // folder together with the copy.
                shell.WaitForExit(5000);
                Directory.Delete(System.IO.Path.GetDirectoryName(Path), true);
            }
        }
    }
}
