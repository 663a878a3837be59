/*
 * Argument checks for workbook and sheet input, each throwing with a localized message. The file
 * also adds case-insensitive, invariant-culture equality for plain strings and for OpenXML
 * StringValue.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public static class ExcelValidation
    {
        private static readonly char[] SInvalidChars = { ':', '\\', '/', '?', '*', '[', ']' };
        private const int SheetNameMaxLength = 31;

        /// <summary>
        /// The rules run in order: null or empty, then longer than 31 characters, then any of : \ /
        /// ? * [ ]. The first failure throws, and only the empty case names the parameter.
        /// </summary>
        public static void ThrowIfSheetNameInvalid(string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName))
            {
                throw new ArgumentException(UiPath_Excel.SheetNameIsNullOrEmpty, nameof(sheetName));
            }

            if (sheetName.Length > SheetNameMaxLength)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.SheetNameMaxChars, SheetNameMaxLength));
            }

            if (SInvalidChars.Any(sheetName.Contains))
            {
                throw new ArgumentException(string.Format(
                    UiPath_Excel.SheetNameInvalidChars,
                    string.Join(" ", SInvalidChars)));
            }
        }

        public static bool CaseAndCultureInsensitiveEqual(this String first, String second)
        {
            return string.Equals(first, second, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool CaseAndCultureInsensitiveEqual(this StringValue first, StringValue second)
        {
            // Both sides are compared by their text, so two StringValue objects whose text differs
            // only in case are equal.
            return first.ToString().CaseAndCultureInsensitiveEqual(second.ToString());
        }

        public static void ThrowIfWorkbookDoesNotExist(string workbookPath)
        {
            // Relies on File.Exists, which also returns false for an invalid or inaccessible path,
            // so those are reported as not found too.
            if (!File.Exists(workbookPath))
            {
                throw new FileNotFoundException(string.Format(UiPath_Excel.FileNotFound, workbookPath));
            }
        }

        public static void ThrowIfSheetIsEmpty(object data, string sheetName)
        {
            // Only null counts as empty; any other object passes, even an empty array.
            if (data == null)
            {
                throw new NullReferenceException(string.Format(UiPath_Excel.SheetIsEmpty, sheetName));
            }
        }
    }
}
