/*
 * Builds the Excel tab in Studio's project settings as one category keyed by the package name.
 * Five sections are created here: Excel launch, window visibility, process scope defaults, file
 * read formatting and autocomplete source. ModernBehaviorSettings decides for itself whether to
 * add anything more. Registration needs no feature flag: PerformRegistration makes a
 * SettingsFactory, lets CreateExcelTab fill the category, and only then adds the category to
 * api.Settings. Enum-backed selectors store member names and show each member's
 * DisplayNameAttribute text through GetLocalizedDisplayValue, falling back to the raw name.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal class ProjectSettingsApiRegistration : ApiRegistrationBase
    {
        // Package key is supposed to uniquely identify the location of the package
        private const string PackageKey = "UiPath.Excel.Activities";
        /// <summary>
        /// This is the initial value of the launch-timeout editor, read as seconds per the field
        /// name. It is internal, so other code in the assembly can use the same default.
        /// </summary>
        internal static readonly int StartProcessDefaultSecondsTimeout = 20;

        /// <summary>
        /// The keys are built from PropertySettings.SettingsPrefix and are internal, so other code
        /// can read a stored value by the same string. Changing a key leaves values already saved
        /// under the old key unread.
        /// </summary>
        internal static readonly string ModernOrClassicActivitiesKey =
          $"{PropertySettings.SettingsPrefix}.ShowModernActivities";
        internal static readonly string ExcelStartMethodKey =
            $"{PropertySettings.SettingsPrefix}.StartExcel.LaunchExcelMethod";
        internal static readonly string ExcelStartTimeOutKey =
            $"{PropertySettings.SettingsPrefix}.StartExcel.LaunchExcelTimeout";
        internal static readonly string ExcelAutoCompleteTypeKey =
            $"{PropertySettings.SettingsPrefix}.ExcelAutoComplete.ExcelAutoCompleteType";

        /// <summary>
        /// Always true, unlike registrations gated on HasFeature.
        /// </summary>
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            // The category is fully populated before it is added to api.Settings, so Studio
            // receives every section and setting in one category.
            var factory = new SettingsFactory();
            var category = CreateExcelTab(factory, api);
            api.Settings.AddCategory(category);
        }

        /// <summary>
        /// Sections are attached in this order: StartExcel, ExcelVisibility, ExcelProcessScope,
        /// UseExcelFile, ExcelAutoComplete. Each section is added to the category before any of its
        /// settings are added to it. The category is returned unregistered, and the caller adds it.
        /// </summary>
        private static SettingsCategory CreateExcelTab(SettingsFactory factory, IWorkflowDesignApi api)
        {
            var settingsService = api.Settings;
            var category = factory.CreateCategory(
                PackageKey,
                Design.Properties.UiPath_Excel_Activities_Design.ExcelSettings_MenuLabel,
                Design.Properties.UiPath_Excel_Activities_Design.ExcelActivityCategoryDescription);

            // Of the sections created here, only this one passes isExpanded true; the other four
            // pass false.
            var startExcelSection = factory.CreateCategorySection("StartExcel", Design.Properties.UiPath_Excel_Activities_Design.Settings_LaunchExcel_Title,
                Design.Properties.UiPath_Excel_Activities_Design.Settings_LaunchExcel_Description,
                isExpanded: true);

            settingsService.AddSection(category, startExcelSection);

            // Runs after the StartExcel section is attached and before its settings. It receives
            // the factory, the settings service, the category and the api.
            ModernBehaviorSettings.AddModernBehaviorSettingIfNeeded(factory, settingsService, category, api);

            // Stored values are enum member names, so renaming an enum member breaks saved
            // selections; the default is Automation.
            var methodDescription =
                factory.CreateValueSelectorDescription(ExcelStartMethodKey,
                    Enum.GetNames(typeof(ExcelStartMethod)),
                    Enum.GetName(typeof(ExcelStartMethod), ExcelStartMethod.Automation),
                    Design.Properties.UiPath_Excel_Activities_Design.Settings_LaunchExcel_Method);
            // Maps a stored name to the text shown in the selector. For example, a stored
            // "Automation" shows the DisplayName attribute text of ExcelStartMethod.Automation, or
            // "Automation" itself if that member has no such attribute.
            methodDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ExcelStartMethod), value);

            settingsService.AddSetting(startExcelSection, methodDescription);

            // A value editor whose default is the integer 20 from
            // StartProcessDefaultSecondsTimeout.
            var startTimeOutDescription =
                factory.CreateValueEditorDescription(ExcelStartTimeOutKey,
                    StartProcessDefaultSecondsTimeout,
                    Design.Properties.UiPath_Excel_Activities_Design.Settings_LaunchExcel_Timeout);
            // Timeout values are shown with plain ToString and get no attribute lookup.
            startTimeOutDescription.GetDisplayValue = value => value.ToString();
            settingsService.AddSetting(startExcelSection, startTimeOutDescription);

            var excelVisibilitySection = factory.CreateCategorySection("ExcelVisibility",
                Design.Properties.UiPath_Excel_Activities_Design.ExcelVisibility_Title,
                Design.Properties.UiPath_Excel_Activities_Design.ExcelVisibility_Description,
                isExpanded: false);

            settingsService.AddSection(category, excelVisibilitySection);

            // Two boolean editors with literal keys rather than SettingsPrefix-based constants:
            // ShowExcelWindow defaults to true and DisplayAlerts to false.
            settingsService.AddSetting(excelVisibilitySection, factory.CreateValueEditorDescription("UiPath.Excel.Activities.ExcelVisibility.ShowExcelWindow", true,
                         Excel.Activities.Properties.UiPath_Excel_Activities.ShowExcelWindow));
            settingsService.AddSetting(excelVisibilitySection, factory.CreateValueEditorDescription("UiPath.Excel.Activities.ExcelVisibility.DisplayAlerts", false,
                          Excel.Activities.Properties.UiPath_Excel_Activities.DisplayExcelAlerts));

            // This section holds four enum selectors. Each pairs a literal key with the names of
            // its own enum and a display lookup on that same enum.
            var processScopeSection = factory.CreateCategorySection("ExcelProcessScope",
                Design.Properties.UiPath_Excel_Activities_Design.Activity_ExcelProcessScopeX_DisplayName,
                Design.Properties.UiPath_Excel_Activities_Design.Activity_ExcelProcessScopeX_Description,
                isExpanded: false);

            settingsService.AddSection(category, processScopeSection);

            // Default process mode is AttendedUser; existing process defaults to None, file conflicts
            // to PromptUser and macros to DisableAll.
            var processModeDescription =
                factory.CreateValueSelectorDescription("UiPath.Excel.Activities.ExcelProcessScope.ProcessMode",
                                                        Enum.GetNames(typeof(ExcelProcessMode)),
                                                        Enum.GetName(typeof(ExcelProcessMode), ExcelProcessMode.AttendedUser),
                                                        Excel.Activities.Properties.UiPath_Excel_Activities.Activity_ExcelProcessScopeX_Property_ProcessMode_Name);
            // The enum passed to GetLocalizedDisplayValue must be the one whose names were listed.
            // Otherwise GetField finds nothing and every option shows its raw name.
            processModeDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ExcelProcessMode), value);
            settingsService.AddSetting(processScopeSection, processModeDescription);

            var existingProcessActionDescription =
                factory.CreateValueSelectorDescription("UiPath.Excel.Activities.ExcelProcessScope.ExistingProcessAction",
                                                        Enum.GetNames(typeof(ExistingExcelProcessAction)),
                                                        Enum.GetName(typeof(ExistingExcelProcessAction), ExistingExcelProcessAction.None),
                                                        Excel.Activities.Properties.UiPath_Excel_Activities.Activity_ExcelProcessScopeX_Property_ExistingProcessAction_Name);
            // Stored as the name "None", which must stay a member of ExistingExcelProcessAction
            // for the default to match an option.
            existingProcessActionDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ExistingExcelProcessAction), value);
            settingsService.AddSetting(processScopeSection, existingProcessActionDescription);

            var conflictResolutionDescription =
                factory.CreateValueSelectorDescription("UiPath.Excel.Activities.ExcelProcessScope.FileConflictResolution",
                                                        Enum.GetNames(typeof(ExcelFileConflictResolution)),
                                                        Enum.GetName(typeof(ExcelFileConflictResolution), ExcelFileConflictResolution.PromptUser),
                                                        Excel.Activities.Properties.UiPath_Excel_Activities.Activity_ExcelProcessScopeX_Property_FileConflictResolution_Name);
            conflictResolutionDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ExcelFileConflictResolution), value);
            settingsService.AddSetting(processScopeSection, conflictResolutionDescription);

            var macroSettingsDescription =
                factory.CreateValueSelectorDescription("UiPath.Excel.Activities.ExcelProcessScope.MacroSettings",
                                                        Enum.GetNames(typeof(MacroSetting)),
                                                        Enum.GetName(typeof(MacroSetting), MacroSetting.DisableAll),
                                                        Excel.Activities.Properties.UiPath_Excel_Activities.Activity_ExcelProcessScopeX_Property_MacroSettings);
            // Same pattern for macros, with stored names from MacroSetting.
            macroSettingsDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(MacroSetting), value);
            settingsService.AddSetting(processScopeSection, macroSettingsDescription);

            // Use Excel File
            var useExcelFileSection = factory.CreateCategorySection("UseExcelFile",
                Design.Properties.UiPath_Excel_Activities_Design.ExcelApplication_Title,
                Design.Properties.UiPath_Excel_Activities_Design.ExcelApplicationDescription,
                isExpanded: false);

            settingsService.AddSection(category, useExcelFileSection);

            // Default read formatting is RawValue.
            var readFormattingDescription =
                factory.CreateValueSelectorDescription("UiPath.Excel.Activities.UseExcelFile.ReadFormatting",
                                                        Enum.GetNames(typeof(ReadFormattingOptions)),
                                                        Enum.GetName(typeof(ReadFormattingOptions), ReadFormattingOptions.RawValue),
                                                        Excel.Activities.Properties.UiPath_Excel_Activities.ReadFormatting);
            // Read formatting uses the same name-in, display-text-out lookup as the other
            // selectors.
            readFormattingDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ReadFormattingOptions), value);
            settingsService.AddSetting(useExcelFileSection, readFormattingDescription);

            // This section holds a single selector over ExcelAutoCompleteOptions, stored under the
            // internal ExcelAutoCompleteTypeKey.
            var excelAutoCompleteSection = factory.CreateCategorySection("ExcelAutoComplete",
                Design.Properties.UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Title,
                Design.Properties.UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Description,
                isExpanded: false);

            settingsService.AddSection(category, excelAutoCompleteSection);

            // The default is stored as the string "Default", not as its numeric value 0, so
            // renumbering the enum keeps saved choices but renaming a member does not.
            var autoCompleteMethodDescription =
                factory.CreateValueSelectorDescription(ExcelAutoCompleteTypeKey,
                    Enum.GetNames(typeof(ExcelAutoCompleteOptions)),
                    Enum.GetName(typeof(ExcelAutoCompleteOptions), ExcelAutoCompleteOptions.Default),
                        Design.Properties.UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Name);
            autoCompleteMethodDescription.GetDisplayValue = value => GetLocalizedDisplayValue(typeof(ExcelAutoCompleteOptions), value);

            settingsService.AddSetting(excelAutoCompleteSection, autoCompleteMethodDescription);

            return category;
        }

        /// <summary>
        /// Looks up the public static field whose name equals value on enumType and returns its
        /// DisplayNameAttribute text. An unknown name gives a null field and returns value
        /// unchanged, for example a saved name of a member that no longer exists; a member without
        /// the attribute does the same. A null value makes GetField throw ArgumentNullException.
        /// </summary>
        private static string GetLocalizedDisplayValue(Type enumType, string value)
        {
            var fieldInfo = enumType.GetField(value);
            var attribute = fieldInfo?.GetCustomAttribute<DisplayNameAttribute>();
            return attribute?.DisplayName ?? value;
        }
    }
}
