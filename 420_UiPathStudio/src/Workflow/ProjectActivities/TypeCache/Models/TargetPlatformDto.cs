/*
 * Lists the target platforms and .NET versions that activities may report.
 */
namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public enum TargetPlatformDto
    {
        CrossPlatform = 0,
        Windows = 1
    }

    public enum TargetPlatformVersionDto
    {
        net6 = 0,
        net8 = 1,
    }
}
