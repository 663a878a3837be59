using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UiPath.AutomationGateway.Helper.Exceptions;
using UiPath.AutomationGateway.Helper.Testing;
using UiPath.AutomationGateway.Helper.Utils;
using Xunit;

namespace Enterprise.Tests.P181
{
    public class StudioFixtureTests
    {
        private sealed class StartedFixture : SpecificStudioVersionBusinessProfileHttpFixture
        {
            protected override string StudioVersion => "P181Started";
        }

        private sealed class MissingFixture : SpecificStudioVersionBusinessProfileHttpFixture
        {
            protected override string StudioVersion => "P181Missing";
        }

        [Fact]
        public void The_fixture_starts_the_versioned_executable_in_the_business_profile_and_kills_it_on_dispose()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p181-" + Guid.NewGuid())).FullName;
            var exe = Path.Combine(folder, "studio.sh");
            File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > \"$0.args\"\necho $$ > \"$0.pid\"\nexec sleep 30\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Environment.SetEnvironmentVariable("UIPATH_STUDIO_EXEP181Started", exe);
            try
            {
                int pid;
                using (var fixture = new StartedFixture())
                {
                    Assert.True(fixture.ProcessWasStarted);
                    Assert.NotNull(fixture.Shell);
                    var deadline = DateTime.UtcNow.AddSeconds(5);
                    while (!File.Exists(exe + ".pid") && DateTime.UtcNow < deadline) Thread.Sleep(20);
                    Thread.Sleep(50);
                    Assert.Equal("--profile Business automation start --url http://localhost:666", File.ReadAllText(exe + ".args").Trim());
                    pid = int.Parse(File.ReadAllText(exe + ".pid").Trim());
                }

                var gone = DateTime.UtcNow.AddSeconds(5);
                bool running;
                do
                {
                    try { running = !Process.GetProcessById(pid).HasExited; }
                    catch (ArgumentException) { running = false; }
                } while (running && DateTime.UtcNow < gone && Sleep());
                Assert.False(running);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UIPATH_STUDIO_EXEP181Started", null);
                Directory.Delete(folder, true);
            }
        }

        private static bool Sleep()
        {
            Thread.Sleep(20);
            return true;
        }

        [Fact]
        public void Without_a_configured_executable_nothing_starts_unless_the_path_is_required()
        {
            using var fixture = new MissingFixture();
            Assert.False(fixture.ProcessWasStarted);

            var error = Assert.Throws<AutomationGatewayException>(() => StudioExeHelper.GetDefinedStudioExePath("P181Missing", throwIfNotFound: true));
            Assert.Equal("No UIPATH_STUDIO_EXEP181Missing environment variable found and no StudioExecutablePath" +
                "P181Missing entry found in app.config. Cannot start Studio.", error.Message);
        }
    }
}
