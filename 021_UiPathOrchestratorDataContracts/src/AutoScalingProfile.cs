namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// The autoscaling used for the automation
/// </summary>
public enum AutoScalingProfile
{
    /// <summary>
    /// Numbers are explicit, so reordering members never changes any value.
    /// </summary>
    CostEfficient = 0,
    Balanced = 1,
    Fast = 2,
    Custom = 3,
    Always = 4,
}
