// Stand-in for the maker's Axis.UI library: the UAC module's privilege check, written from its callers.
using System.Security.Principal;

namespace Axis.UI.Modules.Uac
{
    public static class UacUtilities
    {
        public static bool HasAdminPrivileges()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
