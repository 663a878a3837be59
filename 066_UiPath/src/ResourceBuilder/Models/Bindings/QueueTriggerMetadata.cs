using UiPath.Solutions.Core.Abstractions.Bindings;

namespace UiPath.ResourceBuilder.Models.Bindings;

/// <summary>
/// Represents metadata configuration specific to Queue trigger bindings.
/// </summary>
public sealed class QueueTriggerMetadata : BaseMetadata
{
    /// <summary>
    /// These thresholds are kept as strings and are not parsed or checked here.
    /// </summary>
    public string ItemsActivationThreshold { get; set; }
    public string ItemsPerJobActivationTarget { get; set; }
    public string MaxJobsForActivation { get; set; }
}
