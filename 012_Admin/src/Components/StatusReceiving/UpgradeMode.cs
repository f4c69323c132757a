/*
 * Upgrade phases; None is not assigned by any UpgradeStatus factory method.
 */
namespace Admin.Components.StatusReceiving
{
    public enum UpgradeMode
    {
        None,
        BackingUp,
        Upgrading,
        Done,
        DatabaseInitializationFailed
    }
}
