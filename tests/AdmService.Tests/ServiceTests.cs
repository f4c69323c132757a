using System.Collections.Generic;
using System.ServiceProcess;
using AcmConfig.ApplicationSettings;
using AcmService;
using CA.Core;
using CA.Core.ApplicationSettings;
using Server.Common;
using Xunit;

namespace AdmService.Tests
{
    /// <summary>001's service wrapped around a controller that records what the service asks of it.</summary>
    public class ServiceTests
    {
        public ServiceTests()
        {
            SettingsService.Init();
            SettingsService.Register<IProductInformation>(new AcmProductInformation(AxisProductType.Acm));
        }

        [Fact]
        public void Stop_and_shutdown_stop_the_server()
        {
            var controller = new RecordingController();
            var service = new TestableService(controller);

            service.Stop();
            service.Shutdown();

            Assert.Equal(new[] { "StopServer(False)", "StopServer(False)" }, controller.Calls);
        }

        [Theory]
        [InlineData(PowerBroadcastStatus.ResumeAutomatic, true, "Resume")]
        [InlineData(PowerBroadcastStatus.QuerySuspend, false, null)]
        [InlineData(PowerBroadcastStatus.BatteryLow, true, null)]
        public void Power_events_resume_the_server_and_refuse_suspend(PowerBroadcastStatus status, bool handled, string call)
        {
            var controller = new RecordingController();
            var service = new TestableService(controller);

            Assert.Equal(handled, service.Power(status));
            Assert.Equal(call == null ? new string[0] : new[] { call }, controller.Calls);
        }

        private sealed class TestableService : Service
        {
            public TestableService(IServerController controller) : base(controller)
            {
            }

            public new void Stop() => OnStop();

            public void Shutdown() => OnShutdown();

            public bool Power(PowerBroadcastStatus status) => OnPowerEvent(status);
        }

        private sealed class RecordingController : IServerController
        {
            public List<string> Calls { get; } = new List<string>();

            public void StartInWindowsServiceMode() => Calls.Add("StartInWindowsServiceMode");

            public void StopServer(bool restart) => Calls.Add($"StopServer({restart})");

            public void Resume() => Calls.Add("Resume");
        }
    }
}
