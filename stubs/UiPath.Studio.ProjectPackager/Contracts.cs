// Stand-in for the desktop designer's contracts that its project packager takes: package
// sources, packing progress and logs (project versions, publish settings and feeds are the
// contracts of part 136).

namespace UiPath.Studio.Plugin.Workflow.Contracts.Publish
{
    using UiPath.Studio.Contracts.Publish;

    public class ProjectPublishSettings : UiPath.Studio.ProjectPackager.Publish.Models.ProjectPublishSettings
    {
        public bool IncludeAllPredefinedFeedModels { get; set; }
        public bool SplitOutput { get; set; }
        public bool SeparateRuntimeDependencies { get; set; }
        public string RepositoryUrl { get; set; }
        public string RepositoryCommit { get; set; }
        public string RepositoryBranch { get; set; }
        public string RepositoryType { get; set; }
        public string ProjectUrl { get; set; }
    }
}

namespace UiPath.Studio.ProjectPackager.Publish.Models
{
    using System.Collections.Generic;
    using UiPath.Project;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.Contracts.Packaging;
    using UiPath.Studio.Contracts.Publish;

    /// <summary>
    /// The settings of one project's publish as the packager takes them: the project's items and
    /// packages, extra files, tags, and what publishes its object library.
    /// </summary>
    public class ProjectPublishSettings : PublishSettings
    {
        /// <summary>Who started the publish: a marker that the publish listeners compare to know their own publishes.</summary>
        public string InitiatedBy { get; set; }

        public IEnumerable<IProjectItem> AllProjectItems { get; set; }

        public string Tags { get; set; }

        public List<NugetFileGroup> NugetFileGroups { get; set; } = new List<NugetFileGroup>();

        public List<ProjectPackage> AllPackages { get; set; } = new List<ProjectPackage>();

        /// <summary>Publishes the project's object library; null when there is none.</summary>
        public object ObjectPublisher { get; set; }

        /// <summary>The package is tagged with the project factory of the project it was made from.</summary>
        public bool UseSourceProjectFactoryTag { get; set; } = true;

        /// <summary>The category that a library's activities are listed under (the publish options page's choice).</summary>
        public string ActivitiesRootCategory { get; set; }

        /// <summary>A library's package holds its workflows' sources (the publish options page's choice).</summary>
        public bool PackageXamlDefinitions { get; set; }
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
