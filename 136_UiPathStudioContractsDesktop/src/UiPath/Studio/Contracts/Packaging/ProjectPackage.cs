namespace UiPath.Studio.Contracts.Packaging
{
    /// <summary>
    /// How a dependency's version is read at run time, and how a project runs (the default that a
    /// project type gives its new projects).
    /// </summary>
    public enum RuntimeBehavior
    {
        /// <summary>The version is the lowest one accepted.</summary>
        NotSet,
        /// <summary>Only this version is accepted.</summary>
        Exact,
        /// <summary>The package is not needed at run time (only its types at design time).</summary>
        NotRequired,
        /// <summary>The package runs apart from the project's other dependencies.</summary>
        Isolated,
        /// <summary>The project runs with a user at the machine.</summary>
        Attended,
        /// <summary>The project runs with no user at the machine.</summary>
        Unattended,
        /// <summary>The project runs for its author alone.</summary>
        Personal,
        /// <summary>The package is used at design and build time only (a library extracted from the project).</summary>
        BuildOnly,
        /// <summary>A dependency that the project did not ask for itself: it runs apart, at the version its dependents resolved.</summary>
        StrictIsolation
    }

    /// <summary>
    /// A package that the project depends on.
    /// </summary>
    public class ProjectPackage
    {
        public ProjectPackage()
        {
        }

        public ProjectPackage(string id, string version = null, RuntimeBehavior runtimeBehavior = RuntimeBehavior.NotSet)
        {
            Id = id;
            Version = version;
            RuntimeBehavior = runtimeBehavior;
        }

        /// <summary>The package at that version with the paths of its assemblies.</summary>
        public ProjectPackage(string id, string version, System.Collections.Generic.IEnumerable<string> assemblies, RuntimeBehavior runtimeBehavior = RuntimeBehavior.NotSet)
            : this(id, version, runtimeBehavior)
        {
            Assemblies = assemblies ?? new string[0];
        }

        /// <summary>A copy of the package (its version, behavior, folder and validity) with these assemblies.</summary>
        public ProjectPackage(ProjectPackage package, System.Collections.Generic.IEnumerable<string> assemblies)
            : this(package.Id, package.Version, assemblies, package.RuntimeBehavior)
        {
            FullPath = package.FullPath;
            IsValid = package.IsValid;
        }

        public string Id { get; set; }

        /// <summary>The lowest version the project asks for.</summary>
        public string Version { get; set; }

        public RuntimeBehavior RuntimeBehavior { get; set; }

        /// <summary>The paths of the package's assemblies, once it is resolved (none before).</summary>
        public System.Collections.Generic.IEnumerable<string> Assemblies { get; set; } = new string[0];

        /// <summary>The folder of the package, once it is resolved (null before).</summary>
        public string FullPath { get; set; }

        /// <summary>False when the package could not be read, or its id or version is missing.</summary>
        public bool IsValid { get; set; } = true;
    }
}
