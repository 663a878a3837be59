namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// Registers the object browser's entries in the studio settings; resolving it registers them.
    /// </summary>
    public interface IObjectBrowserSettingsService
    {
    }
}
