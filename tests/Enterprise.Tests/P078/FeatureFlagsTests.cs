using System;
using System.Collections.Generic;
using UiPath.Robot.Core;
using Xunit;

namespace Enterprise.Tests.P078
{
    public class FeatureFlagsTests
    {
        private sealed class DictionaryEnvironment : IEnvironment
        {
            public Dictionary<string, string> Values { get; } = new();
            public string GetEnvironmentVariable(string name) => Values.TryGetValue(name, out var value) ? value : null;
        }

        [Fact]
        public void Flags_AreParsedFromTheEnvironment()
        {
            var environment = new DictionaryEnvironment();
            environment.Values[FeatureFlags.Constants.UiPathSessionTimeout] = "90";
            environment.Values[FeatureFlags.Constants.UiPathPipSessionTimeout] = "-5";
            environment.Values[FeatureFlags.Constants.UiPathHttpConnectionLifetime] = "1.5";
            environment.Values[FeatureFlags.Constants.UiPathDisableNLog] = "false";
            environment.Values[FeatureFlags.Constants.UiPathPipPreviewSleep] = "250";
            environment.Values[FeatureFlags.Constants.UiPathFailedSessionScreenshots] = "many";
            environment.Values[FeatureFlags.Constants.UiPathPreLoadedExecutor] = "executor.exe";

            var flags = new FeatureFlags(environment);

            Assert.Equal(TimeSpan.FromSeconds(90), flags.UiPathSessionTimeout);
            // Negative and fractional seconds fall back to the defaults.
            Assert.Equal(TimeSpan.FromSeconds(180), flags.UiPathPipSessionTimeout);
            Assert.Equal(TimeSpan.FromSeconds(1800), flags.UiPathHttpConnectionLifetime);
            // Any value turns a flag on, "false" too; a missing one leaves it off.
            Assert.True(flags.UiPathDisableNLog);
            Assert.False(flags.UiPathHeadlessWithUser);
            Assert.Equal(250, flags.UiPathPipPreviewSleep);
            Assert.Equal(100, flags.UiPathFailedSessionScreenshots);
            Assert.Equal("executor.exe", flags.UiPathPreLoadedExecutor);
        }

        [Fact]
        public void Flags_AreReadOnce()
        {
            var environment = new DictionaryEnvironment();
            var flags = new FeatureFlags(environment);
            Assert.False(flags.UiPathServerlessContext);

            environment.Values[FeatureFlags.Constants.UiPathServerlessContext] = "1";

            Assert.False(flags.UiPathServerlessContext);
            Assert.True(new FeatureFlags(environment).UiPathServerlessContext);
        }

        [Fact]
        public void SessionTimeouts_DefaultWithoutTheirVariables()
        {
            Assert.Null(Environment.GetEnvironmentVariable(FeatureFlags.Constants.UiPathSessionTimeout));
            Assert.Equal(TimeSpan.FromSeconds(60), SessionTimeout.LogonTimeout);
            Assert.Equal(TimeSpan.FromSeconds(180), SessionTimeout.PiPLogonTimeout);
        }
    }
}
