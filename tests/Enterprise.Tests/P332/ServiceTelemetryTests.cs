using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Service;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Models;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ServiceTelemetryTests
    {
        private sealed class ServerSettings : IOrchestratorSettings
        {
            public string ConfigurationUrl => "https://server/";
            public bool IsOrchestratorCommunityEdition => true;
            public IPersistentLogSettings PersistentLogSettings => null;
        }

        [Fact]
        public void TelemetryEvents_SerializeAsTheirPayloadWithTheIdentity()
        {
            var data = new TelemetryWrapper(new { Job = "Invoice" });
            data.WithContext(new ServerSettings(), "installation", ConnectionType.LicenseKey);
            var telemetryEvent = new RobotTelemetryEvent("Job.Start", data);
            Assert.Equal("Robot", telemetryEvent.Container);

            var json = JObject.Parse(JsonConvert.SerializeObject(telemetryEvent));
            Assert.Equal("Invoice", (string)json["Job"]);
            Assert.Equal("https://server/", (string)json["Identity"]["Orchestrator"]);
            Assert.Equal("Community", (string)json["Identity"]["OrchestrationType"]);
            Assert.Equal("installation", (string)json["Identity"]["InstallationId"]);
            Assert.Equal("LicenseKey", (string)json["Identity"]["AuthenticationType"]);
            Assert.Null(json["Name"]);

            var operation = JObject.Parse(JsonConvert.SerializeObject(new RobotTelemetryOperation("Install", new DynamicTelemetry("{\"Size\":3}", "user", "Unattended"))));
            Assert.Equal(3, (int)operation["Size"]);
            Assert.Equal("Unattended", (string)operation["LicenseType"]);
            Assert.Equal("user", (string)operation["Identity"]["CloudUserId"]);

            // A payload that already has an identity is refused.
            Assert.Throws<ArgumentException>(() => new TelemetryWrapper(new { Identity = 1 }).GetPayload());
        }

        [Fact]
        public void VideoRecordingSettings_WriteTypesByName()
        {
            var settings = new VideoRecordingSettings { VideoRecordingType = RecordingType.Failed };
            var json = JObject.Parse(JsonConvert.SerializeObject(settings));
            Assert.Equal("Failed", (string)json["VideoRecordingType"]);
            Assert.Equal("None", (string)json["QueueItemVideoRecordingType"]);
            Assert.Null(json["Enabled"]);
            Assert.True(settings.Enabled);
            Assert.False(new VideoRecordingSettings().Enabled);
            Assert.True(JsonConvert.DeserializeObject<VideoRecordingSettings>("{\"QueueItemVideoRecordingType\":\"All\"}").Enabled);
        }
    }
}
