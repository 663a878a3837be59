/*
 * Registers the System activities settings tab with the designer's settings service, holding
 * default values for several activities. Publish creates a settings factory and passes it, with
 * the settings service, to CreateSystemTab. That method builds one category keyed by the package
 * name, adds one section per activity and fills each section with value editors or value
 * selectors. The finished category is then added to the host. Every section is registered with the
 * category before any of its settings are added to it, and setting keys join the package name,
 * activity name and property name with dots.
 */
namespace UiPath.Activities.System.Design
{
    using global::System;
    using global::System.Linq;
    using UiPath.Studio.Activities.Api;
    using UiPath.Studio.Activities.Api.Settings;
    using UiPath.Activities.System.Design.Properties;
    using UiPath.Activities.System.Properties;
    using UiPath.Core.Activities;
    using LogLevel = UiPath.Core.Activities.CurentLogLevel;

    internal static class Settings
    {
        /// <summary>
        /// Used as the category key; the setting keys below repeat the same prefix as literal text
        /// rather than building it from this constant.
        /// </summary>
        private const string PackageKey = "UiPath.System.Activities";

        internal static void Publish(IWorkflowDesignApi api)
        {
            // A fresh factory is created on each Publish call and used for every category, section
            // and setting description in the tab.
            var factory = new Shared.Contracts.SettingsFactory();
            // The category is added to the host only after CreateSystemTab has attached all its
            // sections and settings.
            api.Settings.AddCategory(CreateSystemTab(factory, api.Settings));
        }

        static SettingsCategory CreateSystemTab(Shared.Contracts.SettingsFactory factory, IActivitiesSettingsService settingsApi)
        {
            var settingsCategory = factory.CreateCategory(PackageKey, UiPath_System_Activities_Design.CategorySystem, UiPath_System_Activities_Design.SystemDescription);

            SettingsSection addDataColumnSection = factory.CreateCategorySection(@"AddDataColumn", UiPath_System_Activities_Design.SectionAddDataColumn, UiPath_System_Activities_Design.SectionAddDataColumnDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, addDataColumnSection);

            // Data column defaults are nulls allowed, no auto-increment, maximum length 100 and
            // not unique. Only this call names its type argument; the others infer it from the
            // default value.
            settingsApi.AddSetting(addDataColumnSection, factory.CreateValueEditorDescription<bool>("UiPath.System.Activities.AddDataColumn.AllowDBNull", true, UiPath_System_Activities.AllowDBNull));
            settingsApi.AddSetting(addDataColumnSection, factory.CreateValueEditorDescription("UiPath.System.Activities.AddDataColumn.AutoIncrement", false, UiPath_System_Activities.AutoIncrement));
            settingsApi.AddSetting(addDataColumnSection, factory.CreateValueEditorDescription("UiPath.System.Activities.AddDataColumn.MaxLength", 100, UiPath_System_Activities.MaxLength));
            settingsApi.AddSetting(addDataColumnSection, factory.CreateValueEditorDescription("UiPath.System.Activities.AddDataColumn.Unique", false, UiPath_System_Activities.Unique));

            SettingsSection readTextFileSection = factory.CreateCategorySection(@"ReadTextFile", UiPath_System_Activities_Design.SectionReadTextFile, UiPath_System_Activities_Design.SectionReadTextFileDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, readTextFileSection);

            // Read Text File, Write Text File and Append Line each get their own encoding key, all
            // defaulting to an empty string and sharing the same localized label.
            settingsApi.AddSetting(readTextFileSection, factory.CreateValueEditorDescription("UiPath.System.Activities.ReadTextFile.Encoding", String.Empty, UiPath_System_Activities.Encoding));

            SettingsSection writeTextFileSection = factory.CreateCategorySection(@"WriteTextFile", UiPath_System_Activities_Design.SectionWriteTextFile, UiPath_System_Activities_Design.SectionWriteTextFileDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, writeTextFileSection);

            settingsApi.AddSetting(writeTextFileSection, factory.CreateValueEditorDescription("UiPath.System.Activities.WriteTextFile.Encoding", String.Empty, UiPath_System_Activities.Encoding));

            SettingsSection appendLineSection = factory.CreateCategorySection(@"AppendLine", UiPath_System_Activities_Design.SectionAppendLine, UiPath_System_Activities_Design.SectionAppendLineDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, appendLineSection);

            settingsApi.AddSetting(appendLineSection, factory.CreateValueEditorDescription("UiPath.System.Activities.AppendLine.Encoding", String.Empty, UiPath_System_Activities.Encoding));

            SettingsSection filterDataTableSection = factory.CreateCategorySection(@"FilterDataTable", UiPath_System_Activities_Design.SectionFilterDataTable, UiPath_System_Activities_Design.FilterDataTableDataTableDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, filterDataTableSection);

            // The selector offers every name of SelectMode and defaults to the name of
            // KeepMatching, so choices and default are enum member names held as strings.
            var selectMode = factory.CreateValueSelectorDescription("UiPath.System.Activities.FilterDataTable.FilterRowsMode", Enum.GetNames(typeof(SelectMode)),
                Enum.GetName(typeof(SelectMode), SelectMode.KeepMatching), UiPath_System_Activities.FilterRowsMode);
            // Display text is the raw enum name, passed through unchanged.
            selectMode.GetDisplayValue = v => v;
            settingsApi.AddSetting(filterDataTableSection, selectMode);

            SettingsSection invokeWorkflowFileSection = factory.CreateCategorySection(@"InvokeWorkflowFile", UiPath_System_Activities_Design.SectionInvokeWorkflowFile, UiPath_System_Activities_Design.SectionInvokeWorkflowFileDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, invokeWorkflowFileSection);

            // The Invoke Workflow File timeout defaults to 0.
            settingsApi.AddSetting(invokeWorkflowFileSection, factory.CreateValueEditorDescription("UiPath.System.Activities.InvokeWorkflowFile.Timeout", 0, UiPath_System_Activities.Timeout));


            SettingsSection logMessageSection = factory.CreateCategorySection(@"LogMessage", UiPath_System_Activities_Design.SectionLogMessage, UiPath_System_Activities_Design.SectionLogMessageDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, logMessageSection);

            // Follows the same pattern as the filter mode: the choices are all names of the
            // aliased log level enum, the default is Info, and names are shown unchanged.
            var level = factory.CreateValueSelectorDescription("UiPath.System.Activities.LogMessage.Level", Enum.GetNames(typeof(LogLevel)),
                Enum.GetName(typeof(LogLevel), LogLevel.Info), UiPath_System_Activities.Level);
            level.GetDisplayValue = v => v;
            settingsApi.AddSetting(logMessageSection, level);

            SettingsSection messageBoxSection = factory.CreateCategorySection(@"MessageBox", UiPath_System_Activities_Design.SectionMessageBox, UiPath_System_Activities_Design.SectionMessageBoxDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, messageBoxSection);

            // Message box buttons default to the OkOnly name, and the top-most flag added below
            // defaults to true.
            var messageBoxButtons = factory.CreateValueSelectorDescription("UiPath.System.Activities.MessageBox.Buttons", Enum.GetNames(typeof(ButtonOptions)),
                Enum.GetName(typeof(ButtonOptions), ButtonOptions.OkOnly), UiPath_System_Activities.Buttons);
            messageBoxButtons.GetDisplayValue = v => v;
            settingsApi.AddSetting(messageBoxSection, messageBoxButtons);

            settingsApi.AddSetting(messageBoxSection, factory.CreateValueEditorDescription("UiPath.System.Activities.MessageBox.TopMost", true, UiPath_System_Activities.TopMost));


            SettingsSection orchestratorHTTPRequestSection = factory.CreateCategorySection(@"OrchestratorHTTPRequest", UiPath_System_Activities_Design.SectionOrchestratorHTTPRequest, UiPath_System_Activities_Design.SectionOrchestratorHTTPRequestDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, orchestratorHTTPRequestSection);

            // The relative endpoint defaults to an empty string.
            settingsApi.AddSetting(orchestratorHTTPRequestSection, factory.CreateValueEditorDescription("UiPath.System.Activities.OrchestratorHTTPRequest.RelativeEndpoint", "", UiPath_System_Activities.RelativeEndpoint));

            SettingsSection retryScopeSection = factory.CreateCategorySection(@"RetryScope", UiPath_System_Activities_Design.SectionRetryScope, UiPath_System_Activities_Design.SectionRetryScopeDescription, isRootSection: false);
            settingsApi.AddSection(settingsCategory, retryScopeSection);

            // Retry Scope defaults to 3 retries and an interval value of 5000; the unit is decided
            // by the code that reads the setting.
            settingsApi.AddSetting(retryScopeSection, factory.CreateValueEditorDescription("UiPath.System.Activities.RetryScope.NumberOfRetries", 3, UiPath_System_Activities.NumberOfRetries));
            settingsApi.AddSetting(retryScopeSection, factory.CreateValueEditorDescription("UiPath.System.Activities.RetryScope.RetryInterval", 5000, UiPath_System_Activities.RetryInterval));

            // The caller adds the returned category to the host.
            return settingsCategory;
        }
    }
}
