using System;

namespace UiPath.Common.Versioning
{
    /// <summary>
    /// Reads the release track from a product version. The minor figure is the release month:
    /// 4 and 10 are the long-term releases, the other even months fast-track releases, and an odd
    /// month is the preview of the release in the month after it.
    /// </summary>
    public class FTReleaseVersion
    {
        public FTReleaseVersion(Version version)
        {
            ThreeFiguresVersion = new Version(version.Major, version.Minor, Math.Max(version.Build, 0));

            var isPreview = version.Minor % 2 == 1;
            var stableMinor = isPreview ? version.Minor + 1 : version.Minor;
            NextStableVersion = new Version(version.Major, stableMinor);

            var isRelease = stableMinor == 4 || stableMinor == 10;
            ReleaseType = isRelease
                ? (isPreview ? FTReleaseType.ReleasePreview : FTReleaseType.Release)
                : (isPreview ? FTReleaseType.FastTrackPreview : FTReleaseType.FastTrack);
        }

        public FTReleaseType ReleaseType { get; }

        public bool IsPreview => ReleaseType == FTReleaseType.FastTrackPreview || ReleaseType == FTReleaseType.ReleasePreview;

        /// <summary>
        /// Major.Minor.Build of the version.
        /// </summary>
        public Version ThreeFiguresVersion { get; }

        /// <summary>
        /// Major.Minor of the stable release this version is or leads to.
        /// </summary>
        public Version NextStableVersion { get; }
    }
}
