/*
 * Builds Excel start options (start method and seconds to wait) from one of two sources. The
 * design-time variant reads property settings by key through a replaceable option getter. The
 * runtime variant reads project settings, and the workbook factory uses it when it may start
 * Excel.
 */
using UiPath.Shared.Contracts;
using UiPath.Excel.Helpers.ExcelAttach;

namespace UiPath.Excel.Activities
{
    internal static class ExcelStartOptionsHelper
    {
        /// <summary>
        /// Settable so another IOptionGetter can replace the settings lookup that both design-time
        /// reads go through.
        /// </summary>
        internal static IOptionGetter OptionGetter { get; set; } = new OptionGetter();

        /// <summary>
        /// The key is the settings prefix, "StartExcel" and the property name, joined by dots.
        /// </summary>
        internal static readonly string ExcelStartMethodKey = string.Join(".", PropertySettings.SettingsPrefix, "StartExcel", Excel.Activities.Property.LaunchExcelMethod);
        internal static readonly string ExcelStartTimeOut = string.Join(".", PropertySettings.SettingsPrefix, "StartExcel", Excel.Activities.Property.LaunchExcelTimeout);

        public static ExcelStartOptions GetDesignTimeStartOptions()
        {
            return new ExcelStartOptions()
            {
                StartMethod = OptionGetter.GetOption<ExcelStartMethod>(ExcelStartMethodKey),
                SecondsToWait = OptionGetter.GetOption<int>(ExcelStartTimeOut)
            };
        }

        public static ExcelStartOptions GetRunTimeStartOptions()
        {
            return new ExcelStartOptions()
            {
                StartMethod = WorkbookDefaultOptions.ProjectSettings?.ExcelStartMethod ?? default,
                SecondsToWait = WorkbookDefaultOptions.ProjectSettings?.SecondsToWaitForExcel ?? default
            };
        }
    }

    internal class OptionGetter : IOptionGetter
    {
        public T GetOption<T>(string keyName)
        {
            // The success flag is discarded, so the caller gets whatever the lookup writes to the
            // out parameter.
            PropertySettings.TryGetDesignTimePropertyValue(keyName, out T value);
            return value;
        }
    }
}
