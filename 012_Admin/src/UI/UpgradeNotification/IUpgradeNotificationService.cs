/*
 * Contract with a single Start method that begins the notification service.
 */
namespace Admin.UI.UpgradeNotification
{
    public interface IUpgradeNotificationService
    {
        void Start();
    }
}
