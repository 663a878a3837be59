namespace UiPath.Orchestrator.NuGet3.Packages
{
    /// <summary>
    /// The factory of HTTP clients for feeds that other servers hold; the NuGet v3 core module
    /// registers it as a singleton. No feed of that kind is made in this build (the feeds
    /// manager that makes them, part 422, is not in it), so it has no members yet.
    /// </summary>
    public sealed class HttpNuGetClientFactory
    {
    }
}
