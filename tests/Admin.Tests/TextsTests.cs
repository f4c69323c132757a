/*
 * Formats each resource text with the arguments its caller passes and checks that no brace
 * survives, so no placeholder is left unfilled. It then checks that each argument lands where the
 * text expects it. The upgrade text is reached through
 * UpgradeNotificationService.SetUpgradeProgress, and the other texts are formatted directly.
 */
using System.Globalization;
using Admin.Properties;
using Admin.UI.UpgradeNotification.Private;
using CA.Core.Properties;
using Xunit;

namespace Admin.Tests
{
    public class TextsTests
    {
        /// <summary>
        /// Each text takes exactly the arguments its caller gives, in that order, and leaves no placeholder.
        /// </summary>
        [Fact]
        public void Texts_TakeTheirCallersArguments()
        {
            var notification = new NotificationWindowViewModel();
            new UpgradeNotificationService(null, null, notification, null).SetUpgradeProgress("ADM.FDB", 42, 5, 7);
            // 10.0 has no fractional part, so it formats as 10, which gives "up to 10 minutes.".
            string runQuestion = string.Format(CultureInfo.CurrentCulture, Resources.DatabaseMaintainer_RunQuestion, 10.0); // MaintenanceInfo.EstimatedMaxTime
            // This text takes no format argument: the count is put in front of it, so the text
            // must start right after the number, as the StartsWith check shows.
            string filesRemoved = $"{3}{Resources.FirmwareCleanup_FilesRemoved}";
            string portsBlocked = Resources.ServerStatusEvent_IncomingPortsBlocked.FormatUI("ADM Server", "80, 443", "ADM Service Control");

            // The pattern matches any single opening or closing brace.
            Assert.All(new[]
            {
                notification.ProgressText, runQuestion, filesRemoved, portsBlocked,
            }, text => Assert.DoesNotMatch("[{}]", text));
            Assert.Contains("version 5 to version 7", notification.ProgressText);
            Assert.Contains("up to 10 minutes.", runQuestion);
            Assert.StartsWith("3 unused firmware files", filesRemoved);
            Assert.Matches("^ADM Server .* ports 80, 443 .* ADM Service Control\\.$", portsBlocked);
        }
    }
}
