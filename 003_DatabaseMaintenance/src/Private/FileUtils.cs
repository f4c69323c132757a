/*
 * File-system helpers used by the maintenance code to check, copy, move, back up and delete files,
 * and to wait until a database file is free. Every method works straight on paths through
 * System.IO, and none of them keeps state between calls. TryDeleteFileAsync and MoveFile catch
 * non-fatal exceptions and log them, while CopyFile lets its exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;

namespace DatabaseMaintenance.Private
{
    internal class FileUtils : IFileUtils
    {
        public async Task<bool> TryDeleteFileAsync(string filePath, int attempts, TimeSpan delay)
        {
            // Post-decrement: attempts = 3 gives three tries, and the first failure logs "Will try
            // 2 more times". Zero or a negative value returns false without a try. After the last
            // failure it still waits once before returning.
            while (attempts-- > 0)
            {
                try
                {
                    // A missing file counts as deleted and returns true.
                    if (File.Exists(filePath))
                    {
                        // Clearing attributes such as read-only lets File.Delete succeed on files
                        // that would otherwise refuse deletion.
                        File.SetAttributes(filePath, FileAttributes.Normal);
                        File.Delete(filePath);
                    }

                    return true;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Failed to delete {filePath}. Will try {attempts}" + (attempts != 1 ? " more times" : " more time") + $". Reason: {e.Message}");
                    await Task.Delay(delay);
                }
            }

            return false;
        }

        public void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            // File.Copy without the overwrite flag throws if the destination exists, so an old
            // copy is removed first.
            if (File.Exists(destinationFilePath))
            {
                Log.Info($"Deleting old destination file {destinationFilePath}");
                File.Delete(destinationFilePath);
            }

            Log.Info($"Copying {sourceFilePath} to {destinationFilePath}");
            File.Copy(sourceFilePath, destinationFilePath);
        }

        public void MoveFile(string sourceFilePath, string destinationFilePath)
        {
            // A missing source does nothing and logs nothing.
            if (File.Exists(sourceFilePath))
            {
                try
                {
                    // File.Delete does not throw when the destination is absent, and File.Move
                    // would throw if it were present. A failure here is only logged, so the caller
                    // cannot tell that the move did not happen.
                    File.Delete(destinationFilePath);
                    File.Move(sourceFilePath, destinationFilePath);
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn($"Could not move {sourceFilePath}: {e.Message}");
                }
            }
        }

        public bool FileExists(string filePath)
        {
            // Null, whitespace or a path with invalid characters returns false with a warning,
            // before File.Exists is asked.
            if (string.IsNullOrWhiteSpace(filePath) || filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                Log.Warn($"File path \"{filePath}\" is invalid.");
                return false;
            }

            if (!File.Exists(filePath))
            {
                Log.Warn($"File file \"{filePath}\" does not exist.");
                return false;
            }

            return true;
        }

        public async Task BackupFileAsync(string sourceFilePath, string destinationFilePath)
        {
            Asserter.Requires(File.Exists(sourceFilePath), "Database file does not exist!");

            Log.Info($"Creating backup file {sourceFilePath}");
            // The blocking copy runs inside LongRunningTask.Run, and this method awaits it.
            await LongRunningTask.Run(() => CopyFile(sourceFilePath, destinationFilePath));
        }

        public async Task<bool> WaitForFileHandleAsync(string filePath, TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();

            // Elapsed time is checked before each attempt, so a zero timeout returns false without
            // trying. With 30 seconds and one-second pauses there are about 30 attempts.
            while (clock.Elapsed < timeout)
            {
                try
                {
                    // FileShare.None succeeds only when no other handle is open. The using block
                    // closes the handle at once, so the file is free again when true is returned.
                    using (File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        Log.Debug("Got exclusive lock on file '{0}'.", filePath);
                        return true;
                    }
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Info($"{e.Message}");
                }

                Log.Debug("Waiting for exclusive lock on file '{0}'.", filePath);
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            Log.Warn($"Could not retrieve exclusive lock on file {Path.GetFileName(filePath)} within timeout.");
            return false;
        }
    }
}
