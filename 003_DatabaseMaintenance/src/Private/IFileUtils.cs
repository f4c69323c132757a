/*
 * Declares file operations used around maintenance: deletion retried a set number of times with a
 * delay, copy, move, existence check, backup, and waiting up to a timeout for a file handle.
 */
using System;
using System.Threading.Tasks;

namespace DatabaseMaintenance.Private
{
    internal interface IFileUtils
    {
        Task<bool> TryDeleteFileAsync(string filePath, int attempts, TimeSpan delay);
        void CopyFile(string sourceFilePath, string destinationFilePath);
        void MoveFile(string sourceFilePath, string destinationFilePath);
        bool FileExists(string filePath);
        Task BackupFileAsync(string sourceFilePath, string destinationFilePath);
        Task<bool> WaitForFileHandleAsync(string filePath, TimeSpan timeout);
    }
}
