using System;
using System.Collections.Generic;
using UiPath.Models.Service;
using UiPath.Service;
using UiPath.Service.Settings;
using Xunit;

namespace Enterprise.Tests.P332
{
    [Collection(nameof(ConnectionSettingsTests))]
    public class ConnectionSettingsTests
    {
        private static readonly string[] Variables =
            { "MACHINE_KEY", "ORCHESTRATOR_URL", "BASE_SERVICE_URL", "CLIENT_SECRET", "CLIENT_ID", "MACHINE_ACCESS_TOKEN", "API_VERSIONS_OVERRIDE", "JOB_KEY", "NO_MACHINE_SESSION" };

        private static void WithEnvironment(Dictionary<string, string> values, Action action)
        {
            var saved = new Dictionary<string, string>();
            foreach (var name in Variables)
            {
                saved[name] = Environment.GetEnvironmentVariable(name);
                Environment.SetEnvironmentVariable(name, values.TryGetValue(name, out var value) ? value : null);
            }
            try { action(); }
            finally
            {
                foreach (var pair in saved) Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            }
        }

        [Fact]
        public void EnvironmentSettings_NeedAnAddressAndAnIdentity_AndClientIdReplacesTheKey()
        {
            WithEnvironment(new() { ["MACHINE_KEY"] = "key" }, () =>
                Assert.False(EnvironmentProvidedConnectionSettings.TryCreate(out _)));

            WithEnvironment(new() { ["ORCHESTRATOR_URL"] = "https://server/", ["CLIENT_SECRET"] = "secret" }, () =>
                Assert.False(EnvironmentProvidedConnectionSettings.TryCreate(out _)));

            WithEnvironment(new() { ["ORCHESTRATOR_URL"] = "https://server/", ["MACHINE_KEY"] = "key", ["CLIENT_SECRET"] = "secret", ["CLIENT_ID"] = "client" }, () =>
            {
                Assert.True(EnvironmentProvidedConnectionSettings.TryCreate(out var settings));
                Assert.Equal("client", settings.MachineKey);
                Assert.Equal("secret", settings.ClientSecret);
                Assert.Null(settings.OneShotSettings);
                Assert.Null(settings.ConnectionString);
                Assert.Throws<NotSupportedException>(() => settings.ConnectionString = "x");
                Assert.Equal(ConnectionType.LicenseKey, settings.GetConnectionType());
            });
        }

        [Fact]
        public void JobKey_StartsOneShotMode()
        {
            var jobId = Guid.NewGuid();
            WithEnvironment(new() { ["ORCHESTRATOR_URL"] = "https://server/", ["MACHINE_KEY"] = "key", ["JOB_KEY"] = jobId.ToString(), ["NO_MACHINE_SESSION"] = "True" }, () =>
            {
                Assert.True(EnvironmentProvidedConnectionSettings.TryCreate(out var settings));
                Assert.Equal(jobId, settings.OneShotSettings.JobId);
                Assert.True(settings.OneShotSettings.NoMachineSession);
            });

            WithEnvironment(new() { ["JOB_KEY"] = "not-a-guid" }, () =>
                Assert.Throws<FormatException>(() => new EnvironmentProvidedConnectionSettings()));
        }

        private sealed class Settings : IConnectionSettings
        {
            public string MachineKey { get; set; }
            public string OrchestratorUrl { get; set; }
            public string ConnectionString { get; set; }
            public string OfflineProcessesFeed { get; }
            public string OfflineProcessesFeedApiKey { get; }
            public string OfflineActivitiesFeed { get; }
            public string BaseServiceUrl { get; set; }
            public string DefaultBaseServiceUrl { get; }
            public bool AutoSignIn { get; }
            public bool EnforceDefaultServiceUrl { get; }
            public string ClientSecret { get; set; }
            public string PreIssuedMachineAccessToken { get; }
            public string ApiVersionsOverride { get; }
            public IOneShotSettings OneShotSettings { get; }
        }

        [Fact]
        public void ConnectionType_PrefersTheKey_ThenTheConnectionString()
        {
            Assert.Equal(ConnectionType.LicenseKey, new Settings { MachineKey = "k", OrchestratorUrl = "https://s", ConnectionString = "cs" }.GetConnectionType());
            Assert.True(new Settings { MachineKey = " ", OrchestratorUrl = "https://s", ConnectionString = "cs" }.UsingConnectionString());
            Assert.Equal(ConnectionType.Undefined, new Settings { MachineKey = "k" }.GetConnectionType());
        }

        [Fact]
        public void ConnectionInfo_ValidatesAndComparesSettings()
        {
            var info = new ConnectionInfo("key", "https://Server/orchestrator/", "secret");
            Assert.True(info.UseClientCredentials);
            Assert.False(info.UsePreIssuedMachineAccessToken);
            Assert.True(info.IsTheSameAs("https://server/Orchestrator", "key", "secret", null));
            Assert.False(info.IsTheSameAs("https://server/orchestrator", "KEY", "secret", null));
            Assert.False(info.IsTheSameAs("https://server/orchestrator", "key", null, null));
            Assert.False(info.IsTheSameAs("https://other/orchestrator", "key", "secret", null));

            Assert.Throws<InvalidOperationException>(() => new ConnectionInfo("key", " ").Validate());
            Assert.Throws<InvalidOperationException>(() => new ConnectionInfoConnectionString(null).Validate());
            Assert.False(new ConnectionInfoConnectionString("cs").IsTheSameAs("https://s", "k", null, null));

            var licence = new ConnectionInfoLicenceKey("key", "https://server/");
            licence.Validate();
            Assert.True(licence.IsTheSameAs("https://SERVER", "key", null, null));
            Assert.False(licence.IsTheSameAs("https://server", "key", "secret", null));
            Assert.Throws<InvalidOperationException>(() => new ConnectionInfoLicenceKey("", "https://server").Validate());
        }
    }
}
