using Microsoft.Win32;

namespace UiPath.Common.Validations
{
    public class ExcelAddinValidator
    {
        private const string ExcelCurrentVersionKey = @"Excel.Application\CurVer";
        private const string ExcelProgIdPrefix = "Excel.Application.";

        /// <summary>
        /// The major version of the registered spreadsheet application (its current ProgID, such
        /// as Excel.Application.16), 0 when none is registered.
        /// </summary>
        public int GetInstalledExcelVersion()
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(ExcelCurrentVersionKey))
            {
                var progId = key?.GetValue(null) as string;
                return progId != null && progId.StartsWith(ExcelProgIdPrefix)
                    && int.TryParse(progId.Substring(ExcelProgIdPrefix.Length), out var version)
                    ? version
                    : 0;
            }
        }
    }
}
