/*
 * Mode checks on the parsed argument dictionary. Its default comparer is case-sensitive, so an
 * argument of -exceladdin does not match ExcelAddin.
 */
using System.Collections.Generic;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal static class ParameterUtils
    {
        public static bool IsRepairTool(this Dictionary<string, string> parameters)
        {
            return parameters.ContainsKey("RepairOfficeInterop");
        }

        public static bool IsExcelAddin(this Dictionary<string, string> parameters)
        {
            return parameters.ContainsKey("ExcelAddin");
        }
    }
}
