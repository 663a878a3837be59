/*
 * Section names for Excel project settings. Each value comes from nameof and equals its
 * identifier, so renaming one changes the section key. Left out of code coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Excel.Activities
{
    [ExcludeFromCodeCoverage]
    public static class ProjectSettingsSection
    {
        public const string ExcelVisibility = nameof(ExcelVisibility);
        public const string UseExcelFile = nameof(UseExcelFile);
        public const string ExcelProcessScope = nameof(ExcelProcessScope);
        public const string StartExcel = nameof(StartExcel);
        public const string ExcelAutoComplete = nameof(ExcelAutoComplete);
    }
}
