/*
 * Registers a testing tab in the Studio activity settings. Publish builds one category holding two
 * sections: a generic section with a screenshot flag and a folder path, and an output-format
 * section with three strings. It then adds the category to the settings service. Each section is
 * attached to the category before its settings are added to it. Every setting key is the category
 * key, the section key and a name joined by dots.
 */
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Testing.Activities.Design.Properties;


namespace UiPath.Testing.Activities.Design
{
    internal static class Settings
    {
        private const string TestingAutomationKey = "UiPath.Testing.Activities";


        internal static void Publish(IWorkflowDesignApi api)
        {
            var factory = new SettingsFactory();
            var tab = CreateTestingTab(factory, api.Settings);
            // The category is added last, after CreateTestingTab has already registered its
            // sections and settings through this same settings service.
            api.Settings.AddCategory(tab);
        }


        private static SettingsCategory CreateTestingTab(
            SettingsFactory factory,
            IActivitiesSettingsService settingsApi)
        {

            // This category is the tab itself: both sections below are attached to it, and it is
            // the value the method returns to Publish.
            var mavenPath = factory.CreateCategory(
                TestingAutomationKey,
                UiPath_Testing_Activities_Design.SettingsTabDisplayName,
                UiPath_Testing_Activities_Design.SettingsTabDescription);

            // The final true makes the Generic section start expanded; the output-format section
            // below omits the flag and so takes the factory's default of false.
            var genericSection = factory.CreateCategorySection(
                "Generic",
                UiPath_Testing_Activities_Design.SectionGenericDisplayName,
                UiPath_Testing_Activities_Design.SectionGenericDescription,
                true);
            
            settingsApi.AddSection(mavenPath, genericSection);
            
            var verifyActivitiesOutputFormatSection = factory.CreateCategorySection(
                "VerifyActivitiesOutputFormat",
                UiPath_Testing_Activities_Design.VerifyActivitiesOutputFormatDisplayName,
                UiPath_Testing_Activities_Design.VerifyActivitiesOutputFormatDescription);
            
            settingsApi.AddSection(mavenPath, verifyActivitiesOutputFormatSection);

            // Example key: "UiPath.Testing.Activities" + ".Generic" + ".KeepScreenshots", matching
            // the category key and section key used above; the default value is false.
            var keepScreenshotsValue = factory.CreateValueEditorDescription<bool>(
                "UiPath.Testing.Activities.Generic.KeepScreenshots",
                false,
                UiPath_Testing_Activities_Design.KeepScreenshots);
            settingsApi.AddSetting(genericSection, keepScreenshotsValue);

            // The empty-string default makes the compiler infer T as string, so this setting and
            // the three format settings below are string editors.
            var screenshotsPathValue = factory.CreateValueEditorDescription(
                "UiPath.Testing.Activities.Generic.ScreenshotsPath",
                "",
                UiPath_Testing_Activities_Design.ScreenshotsPath);
            settingsApi.AddSetting(genericSection, screenshotsPathValue);

            var verifyExpressionOutputFormat = factory.CreateValueEditorDescription(
                "UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyExpressionOutputFormat",
                "",
                UiPath_Testing_Activities_Design.VerifyExpressionOutputFormat);
            settingsApi.AddSetting(verifyActivitiesOutputFormatSection, verifyExpressionOutputFormat);
            
            var verifyExpressionWithOperatorOutputFormat = factory.CreateValueEditorDescription(
                "UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyExpressionWithOperatorOutputFormat",
                "",
                UiPath_Testing_Activities_Design.VerifyExpressionWithOperatorOutputFormat);
            settingsApi.AddSetting(verifyActivitiesOutputFormatSection, verifyExpressionWithOperatorOutputFormat);
            
            var verifyControlAttributeOutputFormat = factory.CreateValueEditorDescription(
                "UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyControlAttributeOutputFormat",
                "",
                UiPath_Testing_Activities_Design.VerifyControlAttributeOutputFormat);
            settingsApi.AddSetting(verifyActivitiesOutputFormatSection, verifyControlAttributeOutputFormat);
            // The caller, Publish, registers this category after all its sections and settings
            // have been added here.
            return mavenPath;
        }
    }
}
