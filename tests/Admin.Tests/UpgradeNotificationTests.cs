using System.Globalization;
using Admin.UI.UpgradeNotification.Private;
using Xunit;

namespace Admin.Tests
{
    public class UpgradeNotificationTests
    {
        /// <summary>
        /// The upgrade notification job: the percent the server reports shows as that percent.
        /// </summary>
        [Fact]
        public void UpgradeProgress_ShowsThePercentReported()
        {
            var viewModel = new NotificationWindowViewModel();
            var service = new UpgradeNotificationService(null, null, viewModel, null);

            service.SetUpgradeProgress("ADM.FDB", 42, 5, 7);

            Assert.Equal(0.42, viewModel.Progress, 10);
            Assert.False(viewModel.IsIndeterminedProgress);
            Assert.Equal("42 %", viewModel.GetProgressValueText(CultureInfo.InvariantCulture));
        }
    }
}
