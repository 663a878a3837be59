/*
 * Builds dotted ids from display names by removing characters that are invalid in file names,
 * along with whitespace and dots. As a result, the dots it inserts are the only separators in the
 * id. MakeFieldId gives "prefix.name", and MakeDocumentTypeId gives "group.category.name", with
 * placeholders for a missing group or category.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class TaxonomyIdBuilder
    {
        /// <summary>
        /// Holds the escaped platform list of characters that are invalid in file names, placed
        /// inside a character class below. It must stay declared before the two regex fields,
        /// because static initializers run in textual order.
        /// </summary>
        private static readonly string s_invalidChars = Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
        private static readonly Regex s_invalidCharsRegex = CreateInvalidCharsRegex();
        private static readonly Regex s_prefixInvalidCharsRegex = CreatePrefixInvalidCharsRegex();

        internal static string MakeFieldId(string fieldIdPrefix, string name)
        {
            Check.NotEmpty(fieldIdPrefix, nameof(fieldIdPrefix));
            Check.NotEmpty(name, nameof(name));
            // The prefix may contain dots but not whitespace or invalid file-name characters. For
            // example, MakeFieldId("Inv.Gr", "Total Amount") returns "Inv.Gr.TotalAmount".
            Check.Condition(!s_prefixInvalidCharsRegex.IsMatch(fieldIdPrefix), $"Invalid format for {fieldIdPrefix}");

            return $"{fieldIdPrefix}.{CleanName(name)}";
        }

        internal static string MakeDocumentTypeId(string name, string group, string category)
        {
            Check.NotEmpty(name, nameof(name));

            // A null or empty group and category get placeholders. For example, name "Invoice 2"
            // with group null and category "" gives "NoGroup.NoCategory.Invoice2".
            if (string.IsNullOrEmpty(group))
            {
                group = "NoGroup";
            }

            if (string.IsNullOrEmpty(category))
            {
                category = "NoCategory";
            }

            return $"{CleanName(group)}.{CleanName(category)}.{CleanName(name)}";
        }

        private static Regex CreateInvalidCharsRegex()
        {
            // The character class adds whitespace and dot, and "+" removes each run of such
            // characters in one match. For example, "a . b" becomes "ab".
            return new Regex(
                string.Format(
                    CultureInfo.InvariantCulture,
                    @"[{0}\s\.]+",
                    s_invalidChars),
                RegexOptions.Compiled);
        }

        private static Regex CreatePrefixInvalidCharsRegex()
        {
            return new Regex(
                string.Format(
                    CultureInfo.InvariantCulture,
                    @"[{0}\s]+",
                    s_invalidChars),
                RegexOptions.Compiled);
        }

        private static string CleanName(string value)
        {
            return s_invalidCharsRegex.Replace(value, string.Empty);
        }
    }
}
