using Microsoft.AspNetCore.Http;

namespace DeviceManagerServer.Service.Acap;

/// <summary>
/// Stores uploaded app packages on disk so they can be sent to a device.
/// </summary>
public class CompressedArchiveService : ICompressedArchiveService
{
    public async Task<FileInfo> SaveFileToTemporaryDirectoryAsync(IFormFile file)
    {
        // Every upload gets its own new temp directory, and the caller must remove it with
        // RemoveDirectory.
        var temporaryDirectory = Directory.CreateTempSubdirectory();

        // Use a random file name to avoid collisions
        var fileName = Path.GetRandomFileName();
        var filePath = Path.Combine(temporaryDirectory.FullName, fileName);

        await using (var fileStream = File.Create(filePath))
        {
            await file.CopyToAsync(fileStream);
        }

        // Rename the file to carry the .eap extension expected by the device
        var fileInfo = new FileInfo(filePath);
        // The random name is kept and .eap is appended, as in abc123.xyz.eap.
        var newFilePath = filePath + ".eap";
        // MoveTo updates fileInfo, so the returned path points at the renamed file.
        fileInfo.MoveTo(newFilePath);

        return fileInfo;
    }

    public void RemoveDirectory(DirectoryInfo directoryInfo)
    {
        // A null or already deleted directory is ignored, so calling this twice does no harm.
        if (directoryInfo != null && directoryInfo.Exists)
        {
            directoryInfo.Delete(true);
        }
    }
}
