using System;
using System.Diagnostics;
using System.Threading;

namespace ProgramTests
{
    /// <summary>001's AdmService.exe started outside a service host: the server stand-in runs in the foreground.</summary>
    public sealed class ForegroundServer : IDisposable
    {
        private readonly Process process;

        public ForegroundServer()
        {
            ExePath = Programs.Path("001_AcmService", "AdmService.exe");
            process = Process.Start(Programs.StartInfo(ExePath, ""));
            var started = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null && e.Data.Contains("Server running in the foreground"))
                {
                    started.Set();
                }
            };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (!started.Wait(TimeSpan.FromSeconds(30)))
            {
                Dispose();
                throw new InvalidOperationException("The server did not start in the foreground.");
            }
        }

        public string ExePath { get; }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }
    }
}
