// Stand-in for the maker's CA.Core library: IRegistryUpgradeService, written from its callers.
namespace CA.Core.RegistryUpgrade
{
    public interface IRegistryUpgradeService
    {
        void UpgradeServer();
    }
}
