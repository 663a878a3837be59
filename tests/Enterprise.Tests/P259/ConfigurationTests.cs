using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using Xunit;

namespace Enterprise.Tests.P259
{
    // The data-masking switches are process-wide: tests that write them run one at a time.
    [Collection("DataMaskingSwitches")]
    public class ConfigurationTests
    {
        private sealed class Features : IDatabaseFeatures, IDatabaseFeaturesFactory
        {
            public bool Supported;
            public int Created;

            public bool DataMaskingSupported() => Supported;

            public IDatabaseFeatures Create(string connectionName)
            {
                Created++;
                return this;
            }
        }

        private static ISettingsProvider Settings(params (string Key, string Value)[] appSettings)
        {
            var values = new Dictionary<string, string>();
            foreach (var (key, value) in appSettings)
            {
                values["appSettings:" + key] = value;
            }

            return new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(values).Build());
        }

        [Fact]
        public void Settings_provider_reads_the_config_file_then_the_flavor_file_then_the_flavor_environment()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p259-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var configFile = Path.Combine(folder, "web.config");
            File.WriteAllText(configFile,
                "<?xml version=\"1.0\"?><!DOCTYPE configuration><configuration>" +
                "<appSettings><add key=\"A\" value=\"config\" /><add key=\"B\" value=\"config\" /><add key=\"C\" value=\"config\" /></appSettings>" +
                "<connectionStrings><add name=\"Default\" connectionString=\"Server=db\" /></connectionStrings>" +
                "<secureAppSettings><add key=\"Secret\" value=\"s1\" /></secureAppSettings></configuration>");
            var flavorsFile = Path.Combine(folder, "Flavors.json");
            File.WriteAllText(flavorsFile,
                "{\"base\":{\"appSettings\":{\"B\":\"base\",\"D\":\"base\"}},\"dev\":{\"_parent\":\"Base\",\"appSettings\":{\"B\":\"dev\"}}}");
            var flavorKey = FlavorDiscoverer.Prefix + ":Flavor";
            var pathKey = FlavorDiscoverer.Prefix + ":FlavorsPath";
            var envKey = FlavorDiscoverer.Prefix + ":Dev:appSettings:C";

            AppDomain.CurrentDomain.SetData(flavorKey, "Dev");
            AppDomain.CurrentDomain.SetData(pathKey, flavorsFile);
            Environment.SetEnvironmentVariable(envKey, "env");
            try
            {
                var settings = new ConfigurationSettingsProvider(configFile);

                Assert.Equal("config", settings.GetAppSettingsValue("A"));
                Assert.Equal("dev", settings.GetAppSettingsValue("B"));
                Assert.Equal("env", settings.GetAppSettingsValue("C"));
                Assert.Equal("base", settings.GetAppSettingsValue("D"));
                Assert.Equal("Server=db", settings.GetConnectionString("Default"));
                Assert.Equal("s1", settings.GetSecureAppSettingsValue("Secret"));
                Assert.Null(settings.GetAppSettingsValue("Missing"));
                Assert.Equal(new[] { "A", "B", "C", "D" }, new List<KeyValuePair<string, string>>(settings.GetAppSettings()).ConvertAll(kv => kv.Key).ToArray());
            }
            finally
            {
                AppDomain.CurrentDomain.SetData(flavorKey, null);
                AppDomain.CurrentDomain.SetData(pathKey, null);
                Environment.SetEnvironmentVariable(envKey, null);
            }
        }

        [Fact]
        public void Typed_settings_fall_back_to_their_defaults_when_missing_or_unparsable()
        {
            var settings = Settings(("Flag", "TRUE"), ("Bad", "yes"), ("Count", "12"), ("List", " a, ,b,"), ("Empty", ""), ("Day", "Monday"));

            Assert.True(settings.GetBool("Flag"));
            Assert.True(settings.GetBool("Bad", true));
            Assert.Equal(12, settings.GetInt("Count"));
            Assert.Equal(3, settings.GetInt("Bad", 3));
            Assert.Equal(new[] { "a", "", "b" }, settings.GetArray("List"));
            Assert.Null(settings.GetArray("Empty"));
            Assert.Equal("", settings.Get("Empty", "default"));
            Assert.Equal("default", settings.Get("Missing", "default"));
            Assert.Equal(DayOfWeek.Monday, settings.GetEnum<DayOfWeek>("Day"));
            Assert.Equal(DayOfWeek.Friday, settings.GetEnum("Bad", DayOfWeek.Friday));
        }

        [Fact]
        public void Data_masking_switch_is_on_only_when_set_and_supported_by_the_database()
        {
            var features = new Features { Supported = true };

            ApplicationContext.SetSwitches(Settings(("DataMasking.Enabled", "false")), features);
            Assert.False(ApplicationContext.DataMaskingEnabled("Default"));
            Assert.Equal(0, features.Created);

            ApplicationContext.SetSwitches(Settings(("DataMasking.Enabled", "true")), features);
            Assert.True(ApplicationContext.DataMaskingEnabled("Default"));
            Assert.False(ApplicationContext.DataMaskingEnabled("Insights"));

            features.Supported = false;
            ApplicationContext.SetSwitches(Settings(("DataMasking.Enabled", "true")), features);
            Assert.False(ApplicationContext.DataMaskingEnabled("Default"));
        }
    }
}
