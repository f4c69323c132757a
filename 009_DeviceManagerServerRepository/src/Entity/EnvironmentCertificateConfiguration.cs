/*
 * Chooses the X.509 store name, store location and key storage flags for the running OS: Windows
 * and macOS use the My store in LocalMachine, while Linux uses the Root store in CurrentUser. Each
 * property throws PlatformNotSupportedException on any other OS, so callers there fail at first
 * access. The three flag fields hold the same combination but stay separate per platform.
 */
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Repository.Entity;

public static class EnvironmentCertificateConfiguration
{
    public static StoreName StoreName
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                return StoreName.My;
            }
        
            if (OperatingSystem.IsLinux())
            {
                // Linux pairs the Root store with CurrentUser, unlike the other two platforms.
                return StoreName.Root;
            }
        
            if (OperatingSystem.IsMacOS())
            {
                return StoreName.My;
            }
        
            throw new PlatformNotSupportedException("Unsupported OS platform");
        }
    }

    public static StoreLocation StoreLocation
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                return StoreLocation.LocalMachine;
            }
        
            if (OperatingSystem.IsLinux())
            {
                return StoreLocation.CurrentUser;
            }
        
            if (OperatingSystem.IsMacOS())
            {
                return StoreLocation.LocalMachine;
            }
        
            throw new PlatformNotSupportedException("Unsupported OS platform");
        }
    }

    /// <summary>
    /// MachineKeySet, Exportable and PersistKeySet: private keys go to the machine key set, can be
    /// exported, and are persisted on import.
    /// </summary>
    private static readonly X509KeyStorageFlags WindowsStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;
    private static readonly X509KeyStorageFlags LinuxStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;
    private static readonly X509KeyStorageFlags MacOsStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;

    public static X509KeyStorageFlags KeyStorageFlags
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                return WindowsStorageFlags;
            }

            if (OperatingSystem.IsLinux())
            {
                return LinuxStorageFlags;
            }

            if (OperatingSystem.IsMacOS())
            {
                return MacOsStorageFlags;
            }

            throw new PlatformNotSupportedException("Unsupported OS platform");
        }
    }
}
