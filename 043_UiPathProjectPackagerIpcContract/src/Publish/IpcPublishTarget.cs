/*
 * Names the two places a publish can go: Orchestrator or a NuGet feed.
 */
namespace UiPath.ProjectPackager.IpcContracts.Publish
{
    public enum IpcPublishTarget
    {
        Orchestrator,
        NugetFeed
    }
}
