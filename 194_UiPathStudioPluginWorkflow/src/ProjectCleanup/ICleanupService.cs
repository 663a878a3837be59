namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup
{
    /// <summary>
    /// The workflow cleanup service that the shell-side endpoint extends.
    /// </summary>
    internal interface ICleanupService
    {
    }
}
