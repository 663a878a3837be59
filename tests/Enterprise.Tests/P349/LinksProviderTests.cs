using System;
using UiPath.Common.Providers;
using UiPath.Common.Resources;
using UiPath.Common.Versioning;
using Xunit;

namespace Enterprise.Tests.P349
{
    public class LinksProviderTests
    {
        [Fact]
        public void StableVersion_GivesVersionedReleaseNotesAndDocumentation()
        {
            var links = new LinksProvider(new FTReleaseVersion(new Version(20, 4, 3, 118)));

            Assert.EndsWith("studio-20-4-3", links.StudioReleaseNotesLink);
            Assert.EndsWith("orchestrator-20-4-3", links.OrchestratorReleaseNotesLink);
            Assert.EndsWith("driver-v20.4", links.DriverReleaseNotesLink);
            Assert.EndsWith("/studio/docs/v20.4", links.StudioDocumentationLink);
            Assert.EndsWith("/docs/v20.4/docs/high-availability", links.OrchestratorDocHaaLink);
            Assert.Equal(links.OrchestratorDocumentationLink + "/docs/opting-out-of-telemetry", links.OrchestratorDocTelemetryLink);
        }

        [Fact]
        public void PreviewVersion_SharesThePreviewNotesAndDocumentsTheNextRelease()
        {
            var links = new LinksProvider(new FTReleaseVersion(new Version(20, 9, 0)));

            Assert.Equal(Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue, links.StudioReleaseNotesLink);
            Assert.Equal(Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue, links.DriverReleaseNotesLink);
            Assert.EndsWith("/robot/docs/v20.10", links.RobotDocumentationLink);
        }

        [Theory]
        [InlineData(20, 4, FTReleaseType.Release, 4)]
        [InlineData(20, 3, FTReleaseType.ReleasePreview, 4)]
        [InlineData(20, 6, FTReleaseType.FastTrack, 6)]
        [InlineData(20, 5, FTReleaseType.FastTrackPreview, 6)]
        public void FTReleaseVersion_ReadsTheTrackFromTheMinor(int major, int minor, FTReleaseType type, int stableMinor)
        {
            var version = new FTReleaseVersion(new Version(major, minor));

            Assert.Equal(type, version.ReleaseType);
            Assert.Equal(new Version(major, stableMinor), version.NextStableVersion);
            Assert.Equal(new Version(major, minor, 0), version.ThreeFiguresVersion);
        }
    }
}
