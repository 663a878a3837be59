using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// The project process's view of the studio settings: the workflow plug-in settings and the
    /// activities manager's governed settings, read from the shell, and their change notices.
    /// </summary>
    public interface ISettingsServiceWrapper
    {
        event EventHandler SettingsChanged;

        event EventHandler ActivitiesFilesDeleted;

        WorkflowPluginSettings GetWorkflowPluginSettings();

        ActivitiesManagerSettings GetActivitiesManagerSettings();

        void SaveWorkflowPluginSetting(string settingName, object settingValue);
    }
}
