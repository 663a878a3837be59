using System.Collections.Generic;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    public class AgentSessionEnvironmentTests
    {
        [Fact]
        public void A_session_drops_the_nesting_markers_and_takes_the_overrides()
        {
            var environment = new Dictionary<string, string> { ["CLAUDECODE"] = "1", ["CODEX_SANDBOX"] = "x", ["PATH"] = "/bin", ["OLD"] = "1" };

            AgentSessionEnvironment.StripNestingMarkers(environment);
            AgentSessionEnvironment.ApplyOverrides(environment, new Dictionary<string, string>
            {
                [AgentSessionEnvironment.BackgroundHintVariable] = AgentSessionEnvironment.BackgroundHint(isDarkTheme: false),
                ["OLD"] = null,
            });

            Assert.Equal(new Dictionary<string, string> { ["PATH"] = "/bin", ["COLORFGBG"] = "0;15" }, environment);
        }
    }
}
