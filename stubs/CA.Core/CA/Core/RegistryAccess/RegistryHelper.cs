// Stand-in for the maker's CA.Core library: RegistryHelper, written from its callers.
namespace CA.Core.RegistryAccess
{
    public static class RegistryHelper
    {
        /// <summary>Sets whether the program opens the product's registry settings for writing.</summary>
        public static void Initialize(bool writable)
        {
        }
    }
}
