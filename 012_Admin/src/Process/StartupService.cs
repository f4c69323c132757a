/*
 * Stores startup options and relaunches the application with its current window layout.
 * RestartAsAdministrator captures the main window's position, state and selected tab together with
 * a start command. It encodes them with CreateStartupArgsString and starts the configured console
 * executable with a wait-and-start argument naming this executable and those options. When the
 * launch succeeds, this application shuts down. ConvertArgsStartupOptions reverses the encoding so
 * that a new instance can rebuild the same StartupConfiguration and pass it to AddStartupOptions.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Admin.Data;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Forms = System.Windows.Forms;
using Win32 = System.ComponentModel.Win32Exception;

namespace Admin.Process
{
    [SingleInstance]
    public class StartupService : IStartupService
    {
        /// <summary>
        /// Five semicolon-separated integers in a fixed order: left, top, window state, tab index,
        /// startup option; ConvertArgsStartupOptions reads them in the same order.
        /// </summary>
        private const string StartupArg = "startupOptions={0};{1};{2};{3};{4}";
        private const string WaitAndStartProcessArg = "--waitAndStartProcess=";

        private readonly IAdminConfiguration adminConfiguration;

        public StartupService(IAdminConfiguration adminConfiguration)
        {
            this.adminConfiguration = adminConfiguration;
        }

        /// <summary>
        /// Gets the startup options.
        /// </summary>
        public StartupConfiguration StartupOptions { get; private set; }

        public void AddStartupOptions(StartupConfiguration startupConfiguration)
        {
            Log.Info("Adding startup options:Left='{0}', Top='{1}', TabIndex='{2}', WindowState='{3}', StartCommand='{4}'", 
                startupConfiguration.Left, 
                startupConfiguration.Top, 
                startupConfiguration.TabIndex,
                startupConfiguration.WindowState,
                startupConfiguration.StartupOption);

            // Replaces any previously stored options; the property stays null until this is
            // called.
            StartupOptions = startupConfiguration;
        }

        public bool RestartAsAdministrator(StartupOption startCommand)
        {
            Log.Debug("Finding tab control to get selected index.");
            // Requires an element named MainTabControl in the main window; without it the method
            // throws before any process starts.
            var mainTabControl = Application.Current.MainWindow.FindName("MainTabControl") as TabControl;
            if (mainTabControl == null)
            {
                Log.Debug("The tab control is null.");
                throw new InvalidOperationException("Invalid tab control item.");
            }

            // Coordinates are truncated to int, for example Left 120.7 becomes 120.
            var startupArgs = CreateStartupArgsString(new StartupConfiguration((int)Application.Current.MainWindow.Left, (int)Application.Current.MainWindow.Top, Application.Current.MainWindow.WindowState, mainTabControl.SelectedIndex, startCommand));
            var processPath = Assembly.GetEntryAssembly().Location;
            // Quotes wrap both parts so paths with spaces stay one argument, for example
            // --waitAndStartProcess="C:\App\Admin.exe|startupOptions=120;80;2;1;0".
            var waitAndStartProcessArgs = WaitAndStartProcessArg + "\"" + processPath + "|" + startupArgs + "\"";

            Log.Info("Executing '{0}' with args '{1}'", adminConfiguration.ConsoleConfiguration.ConsoleName, waitAndStartProcessArgs);

            var startInfo = new ProcessStartInfo()
            {
                FileName = Path.Combine(Forms.Application.StartupPath, adminConfiguration.ConsoleConfiguration.ConsoleName),
                Arguments = waitAndStartProcessArgs,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            var process = new System.Diagnostics.Process { StartInfo = startInfo };

            try
            {
                process.Start();
            }
            catch (Win32 win32)
            {
                // A failed launch, such as the user declining the prompt, leaves this instance
                // running and returns false.
                Log.Info($"Failed to restart as administrator: {win32.Message}");

                // Do not exit application in this case.
                return false;
            }

            // Shutdown happens only after the console process has started, so the wait-and-start
            // request is already in place.
            Application.Current.Shutdown();

            return true;
        }

        public static StartupConfiguration ConvertArgsStartupOptions(string args)
        {
            // Takes everything after the first '='; if there is no '=', IndexOf gives -1 and the
            // whole string is parsed.
            var valueString = args.Substring(args.IndexOf('=') + 1);

            Log.Info("ValueString = {0}", valueString);

            var values = valueString.Split(';');

            foreach (var vales in values)
            {
                Log.Info("values = {0}", vales);
            }

            // Fewer than five values throws IndexOutOfRangeException and non-numeric values throw
            // FormatException; "100;50;2;3;1" gives Left 100, Top 50, WindowState Maximized, tab 3
            // and startup option 1.
            return new StartupConfiguration(
                int.Parse(values[0], CultureInfo.InvariantCulture),
                int.Parse(values[1], CultureInfo.InvariantCulture),
                (WindowState)int.Parse(values[2], CultureInfo.InvariantCulture),
                int.Parse(values[3], CultureInfo.InvariantCulture),
                (StartupOption)int.Parse(values[4], CultureInfo.InvariantCulture));
        }

        private static string CreateStartupArgsString(StartupConfiguration startupOptions)
        {
            // Enums are written as their integer values with the invariant culture so the round
            // trip through ConvertArgsStartupOptions does not depend on locale.
            return string.Format(
                CultureInfo.InvariantCulture,
                StartupArg,
                startupOptions.Left,
                startupOptions.Top,
                (int)startupOptions.WindowState,
                startupOptions.TabIndex,
                (int)startupOptions.StartupOption);
        }
    }
}
