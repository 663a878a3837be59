using System;
using Microsoft.ApplicationInsights.DataContracts;
using Uipath.KMS;
using UiPath.Kms.Infrastructure;
using Xunit;

namespace Enterprise.Tests.P147
{
    public class KmsInfrastructureTests
    {
        [Fact]
        public void HandleEncryptOption_AddsEncryptFalseUnlessSet_AndLeavesEmptyStrings()
        {
            var connections = new ConnectionStrings
            {
                DefaultConnection = "Server=db;Database=kms",
                ExternalAuditConnection = "Server=db;ENCRYPT=true",
            };
            AppSettingsConfigInitializer.HandleEncryptOption(ref connections);

            Assert.Equal("server=db;database=kms;Encrypt=False", connections.DefaultConnection);
            Assert.Contains("encrypt=true", connections.ExternalAuditConnection, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain("False", connections.ExternalAuditConnection);

            var empty = new ConnectionStrings { DefaultConnection = "" };
            AppSettingsConfigInitializer.HandleEncryptOption(ref empty);
            Assert.Equal("", empty.DefaultConnection);
            Assert.Null(empty.ExternalAuditConnection);
        }

        [Fact]
        public void TelemetryInitializer_StampsDeploymentOnTracesOnly()
        {
            var saved = Environment.GetEnvironmentVariable("region");
            Environment.SetEnvironmentVariable("region", "westeurope");
            ScaleUnitAndDeploymentTelemetryInitializer initializer;
            try
            {
                initializer = new ScaleUnitAndDeploymentTelemetryInitializer();
            }
            finally
            {
                Environment.SetEnvironmentVariable("region", saved);
            }

            var trace = new TraceTelemetry("message");
            trace.Properties["Region"] = "old";
            var other = new EventTelemetry("event");
            initializer.Initialize(trace);
            initializer.Initialize(other);

            Assert.Equal("westeurope", trace.Properties["Region"]);
            Assert.True(trace.Properties.ContainsKey("ScaleUnitIndex"));
            Assert.Empty(other.Properties);
        }
    }
}
