/*
 * Holds the ServerRegistryAccessor every Operations call uses; it stays null until Initialize
 * runs.
 */
using AcmConfig.RegistryAccess;

namespace AcmAdminConsole.RegistryAccess
{
    public static class ConsoleRegistry
    {
        public static ServerRegistryAccessor Server { get; private set; }

        public static void Initialize()
        {
            Server = new ServerRegistryAccessor(true);
        }
    }
}
