/*
 * Declares saving an uploaded form file to a temporary location and removing a directory.
 */
using Microsoft.AspNetCore.Http;

namespace DeviceManagerServer.Service.Acap;

public interface ICompressedArchiveService
{
    Task<FileInfo> SaveFileToTemporaryDirectoryAsync(IFormFile file);
    void RemoveDirectory(DirectoryInfo directoryInfo);
}
