using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.FeatureFlags;
using UiPath.Platform.FeatureFlags.ConfigMap;
using UiPath.Platform.FeatureFlags.LaunchDarkly;
using Xunit;

namespace Enterprise.Tests.P039
{
    public class UiPathFeatureFlagProviderTests : IDisposable
    {
        // Plays the LaunchDarkly service, whose client the host hands in.
        private sealed class LaunchDarklyFlags : ILaunchDarklyFeatureProvider
        {
            public readonly Dictionary<string, string> Values = new(StringComparer.InvariantCultureIgnoreCase);
            public IEnumerable<KeyValuePair<string, string>> GetFeatureFlagsSnapshot(RequestSegmentationOptions requestOptions) => Values;
            public bool GetBool(string key, RequestSegmentationOptions requestOptions, bool defaultValue) => Values.TryGetValue(key, out var v) ? bool.Parse(v) : defaultValue;
            public string GetString(string key, RequestSegmentationOptions requestOptions, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
            public int GetInt(string key, RequestSegmentationOptions requestOptions, int defaultValue) => Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
            public string GetJson(string key, RequestSegmentationOptions requestOptions, string defaultValue) => GetString(key, requestOptions, defaultValue);
        }

        public class UiOptions
        {
            public bool NewUi { get; set; }
            public int MaxItems { get; set; }
            public string Extra { get; set; }
        }

        private readonly string _file = Path.Combine(Directory.CreateTempSubdirectory("p039").FullName, "flags.json");
        private readonly LaunchDarklyFlags _launchDarkly = new();

        public UiPathFeatureFlagProviderTests()
        {
            File.WriteAllText(_file, P120.ConfigMapFeatureProviderTests.Flags);
            _launchDarkly.Values["newui"] = "false";
            _launchDarkly.Values["MaxItems"] = "3";
            _launchDarkly.Values["Extra"] = "from-ld";
        }

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(_file)!, true);

        private UiPathFeatureFlagProvider Provider(string skipKey = null)
        {
            var configMap = P120.ConfigMapFeatureProviderTests.Provider(_file);
            return skipKey == null
                ? new UiPathFeatureFlagProvider(_launchDarkly, configMap)
                : new UiPathFeatureFlagProvider(_launchDarkly, configMap, Options.Create(new ConfigMapProviderOptions { SkipConfigMapProviderFeatureKey = skipKey }));
        }

        private static RequestSegmentationOptions Org1 => new() { OrganizationId = "org-1" };

        [Fact]
        public void The_config_map_answers_for_the_flags_it_holds_and_LaunchDarkly_for_the_rest()
        {
            var provider = Provider();

            Assert.True(provider.GetBool("NewUi", Org1, false));
            Assert.Equal("from-ld", provider.GetString("Extra", Org1, "none"));
            Assert.Equal("none", provider.GetString("Unknown", Org1, "none"));
        }

        [Fact]
        public void The_force_flag_from_LaunchDarkly_skips_the_config_map()
        {
            _launchDarkly.Values["ForceLaunchDarkly"] = "true";
            _launchDarkly.Values["UseLd"] = "true";

            Assert.False(Provider().GetBool("NewUi", Org1, true));
            Assert.Equal(3, Provider().GetInt("MaxItems", Org1, 0));
            // The options can name another force flag.
            Assert.False(Provider("UseLd").GetBool("NewUi", Org1, true));
            _launchDarkly.Values.Remove("UseLd");
            Assert.True(Provider("UseLd").GetBool("NewUi", Org1, false));
        }

        [Fact]
        public void The_snapshot_merges_both_sources_with_the_config_map_winning_whatever_the_case()
        {
            var snapshot = Provider().GetFeatureFlagsSnapshot(Org1).ToList();

            Assert.Single(snapshot, p => string.Equals(p.Key, "NewUi", StringComparison.OrdinalIgnoreCase));
            Assert.Contains(new KeyValuePair<string, string>("NewUi", "True"), snapshot);
            Assert.Contains(new KeyValuePair<string, string>("MaxItems", "10"), snapshot);
            Assert.Contains(new KeyValuePair<string, string>("Extra", "from-ld"), snapshot);
        }

        [Fact]
        public void Options_are_bound_from_the_flags_for_the_request()
        {
            var services = new ServiceCollection();
            services.AddOptions();
            services.AddSingleton(Org1);
            services.AddSingleton<IFeatureProvider>(Provider());
            services.AddSingleton<IConfigureOptions<UiOptions>, ConfigureFeatureFlags<UiOptions>>();
            var options = services.BuildServiceProvider().GetRequiredService<IOptions<UiOptions>>().Value;

            var other = new UiOptions();
            new UiPathConfigureFeatureFlags<UiOptions>(new RequestSegmentationOptions { OrganizationId = "org-9" }, Provider()).Configure(other);

            Assert.True(options.NewUi);
            Assert.Equal(10, options.MaxItems);
            Assert.Equal("from-ld", options.Extra);
            Assert.False(other.NewUi);
        }
    }
}
