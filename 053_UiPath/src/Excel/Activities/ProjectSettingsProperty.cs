/*
 * Key names for Excel project settings. Each value comes from nameof, so it equals the constant's
 * own identifier; renaming a constant changes the stored key text. For example, ShowExcelWindow
 * holds "ShowExcelWindow". The class is left out of code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Excel.Activities
{
    [ExcludeFromCodeCoverage]
    public static class ProjectSettingsProperty
    {
        public const string ShowExcelWindow = nameof(ShowExcelWindow);
        public const string DisplayAlerts = nameof(DisplayAlerts);
        public const string ReadFormatting = nameof(ReadFormatting);
        public const string LaunchExcelMethod = nameof(LaunchExcelMethod);
        public const string LaunchExcelTimeout = nameof(LaunchExcelTimeout);
        public const string ExcelAutoCompleteType = nameof(ExcelAutoCompleteType);
        public const string ProcessMode = nameof(ProcessMode);
        public const string MacroSettings = nameof(MacroSettings);
        public const string FileConflictResolution = nameof(FileConflictResolution);
        public const string ExistingProcessAction = nameof(ExistingProcessAction);
    }
}
