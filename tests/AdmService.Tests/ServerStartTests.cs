using System;
using System.IO;
using ProgramTests;
using Xunit;

namespace AdmService.Tests
{
    /// <summary>001's Main, started by mono-service.</summary>
    public class ServerStartTests
    {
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
