namespace UiPath.Studio.Plugin.Workflow.Contracts.Search;

/// <summary>
/// Where an activity is in the project, for a test case generation response that is accepted there.
/// </summary>
public class ActivityGlobalLocation
{
}
