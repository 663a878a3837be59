namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// The service that puts the workflow settings into the settings screens (registered by its
    /// class in the shell domain).
    /// </summary>
    internal interface IWorkflowSettingsService
    {
    }
}
