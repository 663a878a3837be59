/*
 * Registers the Excel package's settings tab with the Studio settings service. Publish builds one
 * category keyed by the package name with two collapsed sections: a start-Excel section holding a
 * start-method selector and a timeout editor, and an autocomplete section holding a selector for
 * the autocomplete type. Each section is added to the category before its settings are added to
 * it.
 */
using System;
using UiPath.Excel;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Excel.Activities.Design
{
    internal static class ExcelSettingsConstants
    {
        /// <summary>
        /// Used as the default value of the Excel start timeout setting, in seconds.
        /// </summary>
        public static readonly int StartProcessDefaultSecondsTimeout = 20;
    }

    internal static class Settings
    {

        /// <summary>
        /// Key of the settings category; it matches the package name.
        /// </summary>
        private const string PackageKey = "UiPath.Excel.Activities";

        internal static void Publish(IWorkflowDesignApi api)
        {
            var settingsFactory = new SettingsFactory();
            api.Settings.AddCategory(CreateExcelTab(settingsFactory, api.Settings));
        }

        private static SettingsCategory CreateExcelTab(SettingsFactory factory, IActivitiesSettingsService settingsApi)
        {
            var category = factory.CreateCategory(PackageKey, UiPath_Excel_Activities_Design.CategoryExcelBusiness, UiPath_Excel_Activities_Design.ExcelActivityCategoryDescription);

            var excelStartSection = factory.CreateCategorySection("StartExcel", UiPath_Excel_Activities_Design.Settings_LaunchExcel_Title, UiPath_Excel_Activities_Design.Settings_LaunchExcel_Description, expandSection: false);
            settingsApi.AddSection(category, excelStartSection);

            // Choices and the default are the ExcelStartMethod member names as strings, with
            // Current as the default.
            var method = factory.CreateValueSelectorDescription(ExcelStartOptionsHelper.ExcelStartMethodKey,
                                                                               Enum.GetNames(typeof(ExcelStartMethod)),
                                                                               Enum.GetName(typeof(ExcelStartMethod), ExcelStartMethod.Current),
                                                                               UiPath_Excel_Activities_Design.Settings_LaunchExcel_Method);
            // Display value is the string itself, so users see the raw enum member names.
            method.GetDisplayValue = v => v;
            settingsApi.AddSetting(excelStartSection, method);

            var timeout = factory.CreateValueEditorDescription(ExcelStartOptionsHelper.ExcelStartTimeOut, ExcelSettingsConstants.StartProcessDefaultSecondsTimeout, UiPath_Excel_Activities_Design.Settings_LaunchExcel_Timeout);
            // The timeout value is an int, so it is shown through ToString.
            timeout.GetDisplayValue = v => v.ToString();
            settingsApi.AddSetting(excelStartSection, timeout);


            var autoCompleteSection = factory.CreateCategorySection("ExcelAutoComplete", UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Title, UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Description, expandSection: false);
            settingsApi.AddSection(category, autoCompleteSection);

            // The setting key is spelled out in full here rather than taken from a shared
            // constant, so any reader of this setting must use the same literal.
            var autoCompleteTypeSetting = factory.CreateValueSelectorDescription(
                setting: "UiPath.Excel.Activities.ExcelAutoComplete.ExcelAutoCompleteType",
                choices: System.Enum.GetNames(typeof(ExcelAutoCompleteOptions)),
                defaultValue: System.Enum.GetName(typeof(ExcelAutoCompleteOptions), ExcelAutoCompleteOptions.Default),
                label: UiPath_Excel_Activities_Design.ExcelAutoCompleteProperty_Name);
            autoCompleteTypeSetting.GetDisplayValue = v => v;
            settingsApi.AddSetting(autoCompleteSection, autoCompleteTypeSetting);

            return category;
        }
    }
}
