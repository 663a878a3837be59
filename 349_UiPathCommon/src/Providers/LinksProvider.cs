/*
 * Builds documentation and release-notes URLs from localized root strings and the release version
 * passed to the constructor. Each property recomputes its link on every read, and nothing is
 * cached. Release-notes links fill a localized template with a version taken from
 * ThreeFiguresVersion. Documentation links append a "v{major}.{minor}" segment taken from
 * NextStableVersion. A preview version makes all four release-notes properties return one shared
 * localized preview link.
 */
using System;
using UiPath.Common.Resources;
using static UiPath.Common.Resources.Strings.Names;

namespace UiPath.Common.Providers
{
    public class LinksProvider
    {

        /// <summary>
        /// Release notes for stable release of studio
        /// </summary>
        public string StudioReleaseNotesLink
        {
            // For a preview the localized preview string is returned as is, with no version
            // formatted into it. Otherwise the stable template gets the dash-separated version,
            // e.g. 20-4-3.
            get => _version.IsPreview ? Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue : GetStudioReleaseNotesLink();
        }

        /// <summary>
        /// Release notes for stable release of orchestrator
        /// </summary>
        public string OrchestratorReleaseNotesLink
        {
            get => _version.IsPreview ? Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue : GetOrchestratorReleaseNotesLink();
        }

        /// <summary>
        /// Release notes for stable release of robot
        /// </summary>
        public string RobotReleaseNotesLink
        {
            get => _version.IsPreview ? Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue : GetRobotReleaseNotesLink();
        }


        /// <summary>
        /// Release notes for stable release of driver
        /// </summary>
        public string DriverReleaseNotesLink
        {
            // Unlike the other release-notes links, the stable driver link uses a dotted
            // "v{major}.{minor}" form of ThreeFiguresVersion: 20.4.3 gives v20.4, not 20-4-3.
            get => _version.IsPreview ? Strings.ReleaseNotesLinkPreviewFormat.LocalizedValue : GetDriverReleaseNotesLink();
        }

        public string StudioDocumentationLink
        {
            get => GetDocumentationLink(Strings.StudioDocumentationLinkRoot.LocalizedValue);
        }

        public string StudioXDocumentationLink
        {
            get => GetDocumentationLink(Strings.StudioXDocumentationLinkRoot.LocalizedValue);
        }

        public string RobotDocumentationLink
        {
            get => GetDocumentationLink(Strings.RobotDocumentationLinkRoot.LocalizedValue);
        }

        public string OrchestratorDocumentationLink
        {
            get => GetDocumentationLink(Strings.OrchestratorDocumentationLinkRoot.LocalizedValue);
        }

        public string ActivitiesDocumentationLink
        {
            // This is the only documentation link here that has no version segment.
            get => Strings.ActivitiesDocumentationLink.LocalizedValue;
        }

        private const string OrchestratorDocWinInstallerRelPath = "/docs/orchestrator-the-windows-installer";
        public string OrchestratorDocWinInstallerLink
        {
            get => GetDocumentationLinkFromRoot(Strings.InstallerDocumentationLinkRoot.LocalizedValue, OrchestratorDocWinInstallerRelPath);
        }
        private const string OrchestratorDocHaaRelPath = "/docs/high-availability";
        public string OrchestratorDocHaaLink
        {
            get => GetDocumentationLinkFromRoot(Strings.InstallerDocumentationLinkRoot.LocalizedValue, OrchestratorDocHaaRelPath);
        }

        private const string DocTelemetryRelPath = "/docs/opting-out-of-telemetry";
        public string OrchestratorDocTelemetryLink
        {
            // Appends to the already versioned OrchestratorDocumentationLink result, so the path
            // lands after the v{major}.{minor} segment that GetDocumentationLink resolved.
            get => OrchestratorDocumentationLink + DocTelemetryRelPath;
        }

        private const string DocStudioTelemetryRelPath = "/docs/studio-opting-out-of-telemetry";
        public string StudioDocTelemetryLink
        {
            get => GetDocumentationLinkFromRoot(Strings.InstallerDocumentationLinkRoot.LocalizedValue, DocStudioTelemetryRelPath);
        }

        private const string DocInsightsRelPath = "/docs/about-insights";
        public string OrchestratorDocInsightsLink
        {
            get => GetDocumentationLinkFromRoot(Strings.InsightsDocumentationLinkRoot.LocalizedValue, DocInsightsRelPath);
        }

        /// <summary>
        /// Source of every version number used in links; only the constructor sets it.
        /// </summary>
        private UiPath.Common.Versioning.FTReleaseVersion _version;

        public LinksProvider(UiPath.Common.Versioning.FTReleaseVersion fastTrackReleaseVersion)
        {
            _version = fastTrackReleaseVersion;
        }

        /// <summary>
        /// Documentation route has v{major}.{minor} as a suffix (ex: v18.1).
        /// </summary>
        private string GetDocumentationLink(string documentationRootLink)
        {
            // The suffix is resolved as a relative URI against the root. A root ending in '/'
            // gains a segment: ".../studio/" plus v20.10 gives ".../studio/v20.10". A root without
            // a trailing slash has its last segment replaced instead. A root that is not absolute
            // makes the Uri constructor throw UriFormatException.
            var baseUri = new Uri(documentationRootLink);
            var completeUri = new Uri(baseUri, VersionSuffix);
            return completeUri.ToString();
        }
        private string GetDocumentationLinkFromRoot(string documentationRootLinkRoot, string documentationSuffix)
        {
            // Plain concatenation, unlike GetDocumentationLink, so the localized root must end
            // with its own separator. The Uri round trip only normalizes the result, and it throws
            // if the result is not an absolute URI.
            return new Uri(documentationRootLinkRoot + VersionSuffix + documentationSuffix).ToString();
        }


        /// <summary>
        /// Uses NextStableVersion, not ThreeFiguresVersion; a next stable version of 20.10 gives
        /// v20.10.
        /// </summary>
        private string VersionSuffix => $"v{_version.NextStableVersion.Major}.{_version.NextStableVersion.Minor}";

        private string GetOrchestratorReleaseNotesLink()
        {
            return string.Format(Strings.OrchestratorReleaseNotesLinkFormat.LocalizedValue, VersionUrlFormat);
        }

        private string GetStudioReleaseNotesLink()
        {
            return string.Format(Strings.StudioReleaseNotesLinkFormat.LocalizedValue, VersionUrlFormat);
        }

        private string GetRobotReleaseNotesLink()
        {
            return string.Format(Strings.RobotReleaseNotesLinkFormat.LocalizedValue, VersionUrlFormat);
        }

        private string GetDriverReleaseNotesLink()
        {
            var version = _version.ThreeFiguresVersion;
            var versionUrlFormat = $"v{version.Major}.{version.Minor}";
            return string.Format(Strings.DriverReleaseNotesLinkFormat.LocalizedValue, versionUrlFormat);
        }

        /// <summary>
        /// Major, minor and build of ThreeFiguresVersion joined by dashes (20.4.3 gives 20-4-3).
        /// This value fills the first placeholder of the stable Studio, Orchestrator and Robot
        /// templates.
        /// </summary>
        private string VersionUrlFormat => $"{_version.ThreeFiguresVersion.Major}-{_version.ThreeFiguresVersion.Minor}-{_version.ThreeFiguresVersion.Build}";
    }
}
