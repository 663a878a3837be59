/*
 * Fills Excel workbook and process options from project settings held by the executor runtime,
 * each keyed by a section and name through ArgumentSettingAttribute.GetSettingsKey.
 * GetWorbookOptionsAtRuntime reads through an ISettingsReader and leaves the enum options at
 * WorkbookDefaultOptions' own defaults when they are unset. GetProjectWorbookOptionsAtRuntime
 * reads the runtime directly and gives each option an explicit fallback.
 * ApplyExcelRuntimeProjectSettings fills only the options the caller left null, so values already
 * set always win over project settings.
 */
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Contracts;

namespace UiPath.Excel.Activities;

internal static class RuntimeProjectSettingsHelper
{
    /// <summary>
    /// Seconds to wait for Excel to start when no launch timeout is set.
    /// </summary>
    internal const int DefaultLaunchExcelTimeout = 20;
    /// <summary>
    /// Read formatting and start method change only when their enum settings are found. Window
    /// visibility, alerts and timeout always get a value, falling back to true, false and 20
    /// seconds.
    /// </summary>
    public static WorkbookDefaultOptions GetWorbookOptionsAtRuntime(ISettingsReader context)
    {
        var defaultOptions = new WorkbookDefaultOptions();

        if (context.TryReadProjectSettingEnumValue(ArgumentSettingAttribute.GetSettingsKey("UseExcelFile", "ReadFormatting"), out ReadFormattingOptions formattingOptions))
        {
            defaultOptions.ReadFormatting = formattingOptions;
        }
        defaultOptions.ShowExcelWindow = context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "ShowExcelWindow"), true);
        defaultOptions.DisplayAlerts = context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "DisplayAlerts"), false);
        if (context.TryReadProjectSettingEnumValue(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelMethod"), out ExcelStartMethod startMethod))
        {
            defaultOptions.ExcelStartMethod = startMethod;
        }
        defaultOptions.SecondsToWaitForExcel = context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelTimeout"), DefaultLaunchExcelTimeout);

        return defaultOptions;
    }
    
    /// <summary>
    /// Each null option is replaced by its project setting or, if the setting is absent, by a fixed
    /// fallback: alerts off, ExistingExcelProcessAction.None, ExcelFileConflictResolution.None,
    /// Automation start, 20 seconds, MacroSetting.DisableAll, ReuseIfExists and window shown.
    /// Options that are not null are left as they are.
    /// </summary>
    public static void ApplyExcelRuntimeProjectSettings(IExecutorRuntime executor,
        ref bool? displayAllerts,
        ref ExistingExcelProcessAction? existingProcessAction, ref ExcelFileConflictResolution? fileConflictResolution,
        ref ExcelStartMethod? launchMethod, ref int? launchTimeout, ref MacroSetting? macroSetting, ref ExcelProcessMode? processMode,
        ref bool? showExcelWindow)
    {
        
        if (displayAllerts is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "DisplayAlerts"), false);
            displayAllerts = value;
        }

        if (existingProcessAction is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelProcessScope", "ExistingProcessAction"), ExistingExcelProcessAction.None);
            existingProcessAction = value;
        }
        
        if(fileConflictResolution is null)
        {
           var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelProcessScope", "FileConflictResolution"), ExcelFileConflictResolution.None);
           fileConflictResolution = value;
        }

        if (launchMethod is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelMethod"), ExcelStartMethod.Automation);
            launchMethod = value;
        }

        if (launchTimeout is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelTimeout"), DefaultLaunchExcelTimeout);
            launchTimeout = value;
        }

        if (macroSetting is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelProcessScope", "MacroSettings"), MacroSetting.DisableAll);
            macroSetting = value;
        }

        if (processMode is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelProcessScope", "ProcessMode"), ExcelProcessMode.ReuseIfExists);
            processMode = value;
        }

        if (showExcelWindow is null)
        {
            var value = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "ShowExcelWindow"), true);
            showExcelWindow = value;
        }
    }
    
    /// <summary>
    /// Returns defaultValue whenever TryGetValue fails for the key, whether the key is missing or
    /// its value cannot be read as T.
    /// </summary>
    public static T GetValueFromSettings<T>(this IExecutorRuntime executor, string key, T defaultValue)
    {
        if (executor.Settings.TryGetValue(key, out T result))
        {
            return result;
        }

        return defaultValue;
    }
    
    /// <summary>
    /// Unlike GetWorbookOptionsAtRuntime, this gives every field an explicit fallback, including
    /// DisplayValue for read formatting and Automation for the start method.
    /// </summary>
    public static WorkbookDefaultOptions GetProjectWorbookOptionsAtRuntime(this IExecutorRuntime executor)
    {
        return new WorkbookDefaultOptions
        {
            ReadFormatting = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("UseExcelFile", "ReadFormatting"), ReadFormattingOptions.DisplayValue),
            ShowExcelWindow = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "ShowExcelWindow"), true),
            DisplayAlerts = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", "DisplayAlerts"), false),
            ExcelStartMethod = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelMethod"), ExcelStartMethod.Automation),
            SecondsToWaitForExcel = executor.GetValueFromSettings(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelTimeout"), DefaultLaunchExcelTimeout),
        };
    }
}
