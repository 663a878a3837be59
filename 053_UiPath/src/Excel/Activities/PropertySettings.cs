/*
 * Holds string constants that name Excel settings properties and sections. Each constant's value
 * is its own identifier, through nameof.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Excel.Activities
{
    [ExcludeFromCodeCoverage]
    public static class Property
    {
        public const string ExcelAutoCompleteType = nameof(ExcelAutoCompleteType);
        /// <summary>
        /// LaunchExcelMethod and LaunchExcelTimeout form the last part of the start-option keys
        /// built in ExcelStartOptionsHelper.
        /// </summary>
        public const string LaunchExcelMethod = nameof(LaunchExcelMethod);
        public const string LaunchExcelTimeout = nameof(LaunchExcelTimeout);
        public const string ReadFormatting = nameof(ReadFormatting);
        public const string ShowExcelWindow = nameof(ShowExcelWindow);
    }

    [ExcludeFromCodeCoverage]
    public static class Section
    {
        public const string ExcelAutoComplete = nameof(ExcelAutoComplete);
        public const string ExcelVisibility = nameof(ExcelVisibility);
        public const string StartExcel = nameof(StartExcel);
        public const string UseExcelFile = nameof(UseExcelFile);
    }
}
