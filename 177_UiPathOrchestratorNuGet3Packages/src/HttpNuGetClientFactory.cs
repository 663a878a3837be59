namespace UiPath.Orchestrator.NuGet3.Packages
{
    public sealed class HttpNuGetClientFactory
    {
    }
}
