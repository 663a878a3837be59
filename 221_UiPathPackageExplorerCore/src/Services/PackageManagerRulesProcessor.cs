namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Registered by the service registry for the feeds' governance; no caller in the sources uses a
    /// member of it.
    /// </summary>
    public sealed class PackageManagerRulesProcessor
    {
    }
}
