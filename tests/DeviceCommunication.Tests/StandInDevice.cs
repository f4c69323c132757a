/*
 * Runs the DeviceStandIn program as a child dotnet process on a loopback port chosen by FreePort,
 * from the dll that FindDeviceDll locates. The constructor waits for the first line of output
 * before exposing the connection details in Device. The instance owns the process, and Dispose
 * kills it if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Tests
{
    /// <summary>The stand-in device (stubs/DeviceStandIn) started on a free loopback port for the tests of one class.</summary>
    public sealed class StandInDevice : IDisposable
    {
        private readonly Process process;

        public StandInDevice()
        {
            var port = FreePort();
            var dll = FindDeviceDll();
            // The port, user and password passed here are the ones Device is built from below, so
            // changing one side alone breaks the connection.
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --no-mdns --sip --name tests --user root --password pass")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Only the first stdout line is kept and later lines are ignored. A null Data, which
            // arrives when the stream closes, counts as an empty first line, so the wait ends and
            // the banner check fails instead of blocking for the full 30 seconds.
            var started = new ManualResetEventSlim();
            string first = null;
            process.OutputDataReceived += (s, e) =>
            {
                if (first == null)
                {
                    first = e.Data ?? string.Empty;
                    started.Set();
                }
            };
            // Standard error is redirected and read with an empty handler, so its pipe is drained
            // and never fills.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // A timeout or a first line without the banner kills the process before throwing,
            // because a constructor that throws returns no object for a using block to dispose.
            if (!started.Wait(TimeSpan.FromSeconds(30)) || !first.Contains("Device stand-in"))
            {
                Dispose();
                throw new InvalidOperationException("The stand-in device did not start: " + first);
            }

            Device = new DeviceConnectInfo("127.0.0.1:" + port, "root", "pass");
        }

        public DeviceConnectInfo Device { get; }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port. The listener is stopped at once
        /// so the child process can bind that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Walks up from the test binaries to the directory holding the solution file, then tries
        /// the Debug build before the Release build. If no ancestor has the solution file, the path
        /// falls back to the current directory.
        /// </summary>
        private static string FindDeviceDll()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Adm.slnx")))
            {
                dir = dir.Parent;
            }

            foreach (var configuration in new[] { "Debug", "Release" })
            {
                var dll = Path.Combine(dir?.FullName ?? ".", "stubs", "DeviceStandIn", "bin", configuration, "net10.0", "DeviceStandIn.dll");
                if (File.Exists(dll))
                {
                    return dll;
                }
            }

            throw new FileNotFoundException("Build stubs/DeviceStandIn first.");
        }
    }
}
