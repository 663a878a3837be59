/*
 * Data for a solution install task: the target deployment, folder and callback, plus the queue
 * resources to create. The file also holds a key-and-kind pair that names a resource to export.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;
using UiPath.Orchestrator.AutomationSolutions.Resources.V1;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos;

public class InstallSolutionArgs
{
    public InstallSolutionArgs(Guid deploymentId, long folderId, string callbackUrl, string solutionVersion, Guid folderKey)
    {
        DeploymentId = deploymentId;
        FolderId = folderId;
        CallbackUrl = callbackUrl;
        SolutionVersion = solutionVersion;
        FolderKey = folderKey;
    }

    public Guid DeploymentId { get; }
    public long FolderId { get; }
    public string CallbackUrl { get; }
    public string SolutionVersion { get; }
    public Guid FolderKey { get; }
    /// <summary>
    /// Defaults to an empty list, so an install with no queues creates nothing but still reaches
    /// the callback.
    /// </summary>
    public List<QueueSolutionResource> Queues { get; set; } = new();
}

public class QueueSolutionResource : SolutionResource<QueueDefinitionDto>
{
    public QueueSolutionResource(string apiVersion, Kind kind, QueueDefinitionDto spec) : base(apiVersion, kind, spec)
    {
    }
}

public class ResourceIdentificationDto
{
    /// <summary>
    /// The key comes first and the kind second here, the reverse of the property order.
    /// </summary>
    public ResourceIdentificationDto(string key, Kind kind)
    {
        Kind = kind;
        Key = key;
    }

    public string Key { get; set; }

    public Kind Kind { get; set; }
}
