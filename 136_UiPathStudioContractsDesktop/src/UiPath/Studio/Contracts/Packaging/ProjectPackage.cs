namespace UiPath.Studio.Contracts.Packaging
{
    /// <summary>
    /// How a dependency's version is read at run time.
    /// </summary>
    public enum RuntimeBehavior
    {
        /// <summary>The version is the lowest one accepted.</summary>
        NotSet,
        /// <summary>Only this version is accepted.</summary>
        Exact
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

        public string Id { get; set; }

        /// <summary>The lowest version the project asks for.</summary>
        public string Version { get; set; }

        public RuntimeBehavior RuntimeBehavior { get; set; }

        /// <summary>False when the package could not be read, or its id or version is missing.</summary>
        public bool IsValid { get; set; } = true;
    }
}
