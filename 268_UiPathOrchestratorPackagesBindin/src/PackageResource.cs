namespace UiPath.Orchestrator.Packages.Bindings
{
    /// <summary>
    /// A resource that a package's bindings name.
    /// </summary>
    public class PackageResource
    {
    }
}
