// Stand-in for the desktop designer's contracts that its project packager takes: project
// versions, publish settings, package sources and feeds, packing progress and logs.
using System.Text.RegularExpressions;

namespace UiPath.Project
{
    public enum ProjectVersionMode
    {
        /// <summary>Major.Minor.Patch: the patch is the field that moves.</summary>
        Semver,
        /// <summary>The minor field moves and the patch starts again at zero.</summary>
        Minor,
    }

    public enum ProjectVersionUpdateType
    {
        Auto,
        Increment,
        Decrement,
    }

    /// <summary>
    /// A project's version: Major.Minor.Patch with an optional fourth field and an optional
    /// prerelease label. Two versions with the same fields are equal.
    /// </summary>
    public sealed record ProjectVersion(int Major, int Minor, int Patch, int? Revision = null, string Prerelease = null)
    {
        private const string PrereleaseLabel = "alpha";
        private static readonly Regex Pattern = new(@"^(\d+)\.(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:-([0-9A-Za-z.-]+))?$");

        public bool IsPrerelease => !string.IsNullOrEmpty(Prerelease);

        public static bool TryParse(string text, out ProjectVersion version)
        {
            version = null;
            var match = text is null ? null : Pattern.Match(text.Trim());
            if (match is null || !match.Success)
            {
                return false;
            }

            version = new ProjectVersion(
                int.Parse(match.Groups[1].Value),
                int.Parse(match.Groups[2].Value),
                match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0,
                match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : null,
                match.Groups[5].Success ? match.Groups[5].Value : null);
            return true;
        }

        /// <summary>
        /// The version after the given one: the chosen field moves up by one (down by one for
        /// Decrement, never below zero) and the fields after it start again at zero. A missing
        /// version counts as 1.0.0.
        /// </summary>
        public static ProjectVersion NextVersion(ProjectVersion current, ProjectVersionMode mode = ProjectVersionMode.Semver, ProjectVersionUpdateType updateType = ProjectVersionUpdateType.Auto)
        {
            current ??= new ProjectVersion(1, 0, 0);
            var step = updateType == ProjectVersionUpdateType.Decrement ? -1 : 1;
            return mode == ProjectVersionMode.Minor
                ? new ProjectVersion(current.Major, Math.Max(0, current.Minor + step), 0)
                : new ProjectVersion(current.Major, current.Minor, Math.Max(0, current.Patch + step));
        }

        public static ProjectVersion SetIsPrerelease(ProjectVersion version, bool isPrerelease)
            => version with { Prerelease = isPrerelease ? PrereleaseLabel : null };

        public override string ToString()
            => $"{Major}.{Minor}.{Patch}{(Revision.HasValue ? "." + Revision : string.Empty)}{(IsPrerelease ? "-" + Prerelease : string.Empty)}";
    }
}

namespace UiPath.Studio.Contracts.Publish
{
    using UiPath.Project;

    public enum PublishOutputType
    {
        OutputTypeOfTheProject,
        Process,
        Library,
        Tests,
        Objects,
        OutputFolder,
    }

    public class PublishSettings
    {
        public ProjectVersion CurrentVersion { get; set; }
        public ProjectVersion NewVersion { get; set; }
        public PublishOutputType PublishOutputType { get; set; }
    }
}

namespace UiPath.Studio.Plugin.Workflow.Contracts.Publish
{
    using UiPath.Studio.Contracts.Publish;

    public class ProjectPublishSettings : PublishSettings
    {
        public bool IncludeAllPredefinedFeedModels { get; set; }
        public bool SplitOutput { get; set; }
        public bool SeparateRuntimeDependencies { get; set; }
        public string RepositoryUrl { get; set; }
        public string RepositoryCommit { get; set; }
        public string RepositoryBranch { get; set; }
        public string RepositoryType { get; set; }
        public string ProjectUrl { get; set; }
        public string ReleaseNotes { get; set; }
    }
}

namespace UiPath.Models.NuGetFeed
{
    public enum PackagePublishMethod
    {
        NuGet,
    }

    public class FeedModel
    {
        public string FeedUrl { get; set; }
        public string FeedId { get; set; }
        public string ApiKey { get; set; }
        public PackagePublishMethod PublishMethod { get; set; }
    }
}

namespace UiPath.Studio.Contracts.Packaging
{
    /// <summary>
    /// One package source: a feed URL or a folder, with a way to get its credentials.
    /// </summary>
    public class PackageSourceInfo
    {
        public PackageSourceInfo(string source, Func<string, CancellationToken, Task<string>> getCredentials = null)
        {
            Source = source;
            GetCredentials = getCredentials;
        }

        public string Source { get; }
        public Func<string, CancellationToken, Task<string>> GetCredentials { get; }
    }

    public enum StepProgressEnum
    {
        StepStartBuild,
        BuildDone,
        StepStartCompilation,
        CompilationDone,
        StepStartSigning,
        SigningDone,
    }

    public class PackingProgress
    {
        public StepProgressEnum CurrentStep { get; set; }
    }

    public enum UpdateProjectVersionEnum
    {
        NoUpdate,
        UpdateMinor,
    }
}

namespace UiPath.Studio.Workflow.Shared.Utilities
{
    using UiPath.Studio.Contracts.Packaging;

    public class PackageRestoreContext
    {
        public PackageRestoreContext(IEnumerable<PackageSourceInfo> packageSources, bool includeAllSources = false)
        {
            PackageSources = packageSources?.ToList() ?? new List<PackageSourceInfo>();
            IncludeAllSources = includeAllSources;
        }

        public IReadOnlyList<PackageSourceInfo> PackageSources { get; }
        public bool IncludeAllSources { get; }
    }
}

namespace UiPath.Studio.Contracts.Logs
{
    public class LogEvent
    {
        public string FormattedMessage { get; set; }
    }
}
