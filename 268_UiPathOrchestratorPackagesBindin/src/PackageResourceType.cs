namespace UiPath.Orchestrator.Packages.Bindings
{
    /// <summary>
    /// The kind of entity that a package resource binds; stored by number.
    /// </summary>
    public enum PackageResourceType
    {
        Unknown = 0,
        Queue = 1,
        Asset = 2,
        Bucket = 3,
        Process = 4,
    }
}
