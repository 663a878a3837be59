namespace UiPath.Studio.Plugin.Workflow.Contracts.Testing.DescriptorCoverage;

/// <summary>
/// The descriptor coverage that one run gave.
/// </summary>
public class DescriptorExecutionResult
{
}
