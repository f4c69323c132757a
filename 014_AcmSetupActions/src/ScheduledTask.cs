using AcmSetupActions.Properties;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace AcmSetupActions
{
    public static class ScheduledTask
    {
        /// <summary>
        /// Add an autostart task for log on.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="filePath">Path to start.</param>
        /// <param name="arguments">Command line arguments.</param>
        /// <returns>0 on success, otherwise 1.</returns>
        public static int AddStartOnLogOn(string taskName, string filePath, string arguments = "")
        {
            // The working directory is the folder of the executable.
            string workingDirectory = Path.GetDirectoryName(filePath);

            // The placeholders in the task XML are replaced as plain text, so values containing
            // XML special characters are written as they are.
            string taskConfiguration = Resources.OnUserLogInTask
                                                .Replace(@"$$COMMAND$$", filePath)
                                                .Replace(@"$$ARGUMENTS$$", arguments)
                                                .Replace(@"$$WORKINGDIR$$", workingDirectory);

            // The XML goes to a random temp file because schtasks /XML reads the definition from a
            // file.
            var tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            File.WriteAllText(tempFilePath, taskConfiguration, Encoding.Unicode);

            // /F replaces an existing task with the same name. Quotes are removed from the name so
            // it stays one quoted argument.
            var cmd = string.Format(CultureInfo.InvariantCulture, "/CREATE /TN \"{0}\" /XML \"{1}\" /F", SanitizeTaskName(taskName), tempFilePath);

            var result = Exec("schtasks.exe", cmd);

            // The temp file is deleted only after schtasks exits. An exception thrown earlier
            // leaves it behind.
            File.Delete(tempFilePath);

            return result;
        }

        /// <summary>
        /// Remove a scheduled task.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns>0 on success, otherwise 1.</returns>
        public static int Remove(string taskName)
        {
            var cmd = string.Format(CultureInfo.InvariantCulture, "/DELETE /TN \"{0}\" /F", SanitizeTaskName(taskName));

            var result = Exec("schtasks.exe", cmd);

            return result;
        }

        /// <summary>
        /// Run a scheduled task.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns>0 on success, otherwise 1.</returns>
        public static int Run(string taskName)
        {
            var cmd = string.Format(CultureInfo.InvariantCulture, "/RUN /TN \"{0}\"", SanitizeTaskName(taskName));

            var result = Exec("schtasks.exe", cmd);

            return result;
        }

        private static string SanitizeTaskName(string taskName)
        {
            // A null name stays null and becomes an empty /TN value.
            return taskName?.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Waits with no timeout and returns the process exit code, so a hung schtasks blocks the
        /// caller.
        /// </summary>
        private static int Exec(string exeFilePath, string args)
        {
            Process process = Process.Start(new ProcessStartInfo()
            {
                FileName = exeFilePath,
                Arguments = args,
                CreateNoWindow = true,
                UseShellExecute = false,
            });

            process.WaitForExit();

            return process.ExitCode;
        }
    }
}
