using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Activities.Api.Workflow.Interfaces
{
    /// <summary>
    /// Builds the editor control that the settings window shows for a setting that a package publishes.
    /// </summary>
    public interface IWorkflowDesignSettingControlFactory
    {
        /// <summary>
        /// False when no editor handles the kind of setting.
        /// </summary>
        bool TryCreateSettingControl(SettingDescriptionBase setting, out SettingsEditorControl editor);
    }
}
