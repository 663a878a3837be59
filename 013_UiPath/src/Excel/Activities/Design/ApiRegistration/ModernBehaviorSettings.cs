using UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// The choice between the modern and the classic Excel activities. A studio with its own toolbox filter
    /// (feature ActivitiesToolboxItemFilterV1) makes that choice itself; any other gets it in the Excel tab.
    /// </summary>
    internal static class ModernBehaviorSettings
    {
        public static void AddModernBehaviorSettingIfNeeded(SettingsFactory factory, IActivitiesSettingsService settingsService,
            SettingsCategory category, IWorkflowDesignApi api)
        {
            if (api.HasFeature("ActivitiesToolboxItemFilterV1"))
            {
                return;
            }

            var section = factory.CreateCategorySection("ModernBehavior", Resources.Settings_ModernBehavior_Title,
                Resources.Settings_ModernBehavior_Description, isExpanded: true);
            settingsService.AddSection(category, section);

            var showModern = factory.CreateValueEditorDescription(ProjectSettingsApiRegistration.ModernOrClassicActivitiesKey, true,
                Resources.Settings_ModernBehavior_ShowModernActivities);
            settingsService.AddSetting(section, showModern);
        }
    }
}
