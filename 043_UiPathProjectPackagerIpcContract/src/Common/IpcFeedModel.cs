/*
 * Record of feed settings whose three values all default to null.
 */
namespace UiPath.ProjectPackager.IpcContracts.Common;

public record IpcFeedModel(
    string? NugetFeed = null,
    string? OrchestratorToken = null,
    string? NugetApiKey = null)
{
}
