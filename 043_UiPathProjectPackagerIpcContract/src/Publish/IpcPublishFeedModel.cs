/*
 * Describes a publish destination, adding the target and Orchestrator folder details to the base
 * feed model.
 */
using UiPath.ProjectPackager.IpcContracts.Common;

namespace UiPath.ProjectPackager.IpcContracts.Publish;

/// <summary>
/// The base constructor receives NugetFeed, OrchestratorToken and NugetApiKey in that order, and
/// every parameter except PublishTarget may be omitted.
/// </summary>
public record IpcPublishFeedModel(IpcPublishTarget PublishTarget, string OrchestratorToken = null, string OrchestratorPublishUrl = null, long? OrchestratorFolderId = null, string NugetFeed = null, string NugetApiKey = null) : IpcFeedModel(NugetFeed, OrchestratorToken, NugetApiKey);
