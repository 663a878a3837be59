/*
 * Parses a named range's address into the list of ranges it covers and answers questions about
 * them. Pieces that cannot be parsed are dropped in the constructor, so Ranges can be shorter than
 * the address text suggests.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Excel.Helpers;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlNamedRange
    {
        public IReadOnlyList<OpenXmlRange> Ranges { get; }
        public bool IsHidden { get; set; }
        public string Name { get; set; }
        public string FullAddress { get; }
        /// <summary>
        /// Continuous means exactly one parsed range that stays on a single sheet.
        /// </summary>
        public bool IsContinuous => Ranges.Count() == 1 && !Ranges.First().SpansMultipleSheets;
        public string SheetName
        {
            get
            {
                // Null when the ranges lie on more than one sheet, or when no range parsed, since
                // an empty list forms zero groups.
                if (Ranges.GroupBy(x => x.Address.Sheet).Count() != 1) return null;
                return ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(Ranges.FirstOrDefault()?.Address.Sheet)?.RemoveSingleQuotes();
            }
        }

        public OpenXmlNamedRange(string address)
        {
            FullAddress = address;
            // CreateFromFullAddress returns null for unusable pieces; the Where clause removes
            // them.
            Ranges = FullAddress.SplitIntoRanges().Select(OpenXmlRange.CreateFromFullAddress).Where(x => x != null).ToList();
        }
    }
}
