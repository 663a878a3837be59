namespace UiPath.Studio.Plugin.Workflow.Execution.Services.Interfaces
{
    /// <summary>
    /// Whether a run on an unattended robot streams its screen live to the studio.
    /// </summary>
    public interface ILiveStreamService
    {
        bool IsEnabled { get; set; }
    }
}
