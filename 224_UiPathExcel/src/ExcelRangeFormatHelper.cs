/*
 * Lookup tables that translate between the library's range-format enums and the Excel interop
 * enums. They cover horizontal alignment, vertical alignment and underline style, plus the font
 * style names Excel uses as strings. Each mapping comes as a forward and a reverse dictionary
 * holding the same pairs, so a value written to Excel can be read back to the same enum member.
 * Looking up a value not listed with the indexer throws KeyNotFoundException. An interop constant
 * with no counterpart here is one example.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    public static class ExcelRangeFormatHelper
    {
        /// <summary>
        /// Covers all eight horizontal alignments. A member added on either side must also go into
        /// the reverse map below, or round trips through Excel will fail.
        /// </summary>
        internal static readonly Dictionary<ExcelRangeHorizontalAlignment, XlHAlign> ExcelRangeHorizontalAlignmentToInteropMap =
            new Dictionary<ExcelRangeHorizontalAlignment, XlHAlign>
            {
                { ExcelRangeHorizontalAlignment.xlHAlignGeneral, XlHAlign.xlHAlignGeneral },
                { ExcelRangeHorizontalAlignment.xlHAlignLeft, XlHAlign.xlHAlignLeft },
                { ExcelRangeHorizontalAlignment.xlHAlignCenter, XlHAlign.xlHAlignCenter },
                { ExcelRangeHorizontalAlignment.xlHAlignRight, XlHAlign.xlHAlignRight },
                { ExcelRangeHorizontalAlignment.xlHAlignFill, XlHAlign.xlHAlignFill },
                { ExcelRangeHorizontalAlignment.xlHAlignJustify, XlHAlign.xlHAlignJustify },
                { ExcelRangeHorizontalAlignment.xlHAlignCenterAcrossSelection, XlHAlign.xlHAlignCenterAcrossSelection },
                { ExcelRangeHorizontalAlignment.xlHAlignDistributed, XlHAlign.xlHAlignDistributed },
            };

        /// <summary>
        /// This is the exact reverse of the map above. It is used to translate an alignment read
        /// from a range back into the library enum.
        /// </summary>
        internal static readonly Dictionary<XlHAlign, ExcelRangeHorizontalAlignment> InteropToExcelRangeHorizontalAlignmentMap =
            new Dictionary<XlHAlign, ExcelRangeHorizontalAlignment>
            {
                { XlHAlign.xlHAlignGeneral, ExcelRangeHorizontalAlignment.xlHAlignGeneral },
                { XlHAlign.xlHAlignLeft, ExcelRangeHorizontalAlignment.xlHAlignLeft },
                { XlHAlign.xlHAlignCenter, ExcelRangeHorizontalAlignment.xlHAlignCenter },
                { XlHAlign.xlHAlignRight, ExcelRangeHorizontalAlignment.xlHAlignRight },
                { XlHAlign.xlHAlignFill, ExcelRangeHorizontalAlignment.xlHAlignFill },
                { XlHAlign.xlHAlignJustify, ExcelRangeHorizontalAlignment.xlHAlignJustify },
                { XlHAlign.xlHAlignCenterAcrossSelection, ExcelRangeHorizontalAlignment.xlHAlignCenterAcrossSelection },
                { XlHAlign.xlHAlignDistributed, ExcelRangeHorizontalAlignment.xlHAlignDistributed },
            };

        /// <summary>
        /// Only five vertical alignments exist, all listed. The wrapper enum names match the
        /// interop names, but translation relies on these pairs, not on numeric values.
        /// </summary>
        internal static readonly Dictionary<ExcelRangeVerticalAlignment, XlVAlign> ExcelRangeVerticalAlignmentToInteropMap =
            new Dictionary<ExcelRangeVerticalAlignment, XlVAlign>
            {
                { ExcelRangeVerticalAlignment.xlVAlignTop, XlVAlign.xlVAlignTop },
                { ExcelRangeVerticalAlignment.xlVAlignCenter, XlVAlign.xlVAlignCenter },
                { ExcelRangeVerticalAlignment.xlVAlignBottom, XlVAlign.xlVAlignBottom },
                { ExcelRangeVerticalAlignment.xlVAlignJustify, XlVAlign.xlVAlignJustify },
                { ExcelRangeVerticalAlignment.xlVAlignDistributed, XlVAlign.xlVAlignDistributed },
            };

        /// <summary>
        /// Reverse of the vertical map. It must keep the same pairs so that reading and writing
        /// agree.
        /// </summary>
        internal static readonly Dictionary<XlVAlign, ExcelRangeVerticalAlignment> InteropToExcelRangeVerticalAlignmentMap =
            new Dictionary<XlVAlign, ExcelRangeVerticalAlignment>
            {
                { XlVAlign.xlVAlignTop, ExcelRangeVerticalAlignment.xlVAlignTop },
                { XlVAlign.xlVAlignCenter, ExcelRangeVerticalAlignment.xlVAlignCenter },
                { XlVAlign.xlVAlignBottom, ExcelRangeVerticalAlignment.xlVAlignBottom },
                { XlVAlign.xlVAlignJustify, ExcelRangeVerticalAlignment.xlVAlignJustify },
                { XlVAlign.xlVAlignDistributed, ExcelRangeVerticalAlignment.xlVAlignDistributed },
            };

        /// <summary>
        /// Maps each style to a name Excel accepts as a font style string. BoldItalic becomes "Bold
        /// Italic" with a space, so calling ToString on the enum cannot replace this table.
        /// </summary>
        internal static readonly Dictionary<ExcelRangeFontStyle, string> ExcelRangeFontStyleToStringMap =
            new Dictionary<ExcelRangeFontStyle, string>
            {
                { ExcelRangeFontStyle.Regular, "Regular" },
                { ExcelRangeFontStyle.Italic, "Italic" },
                { ExcelRangeFontStyle.Bold, "Bold" },
                { ExcelRangeFontStyle.BoldItalic, "Bold Italic" },
            };

        /// <summary>
        /// Keys use the default case-sensitive string comparer. "Bold Italic" matches, while "bold
        /// italic" or "BoldItalic" throw on indexer lookup.
        /// </summary>
        internal static readonly Dictionary<string, ExcelRangeFontStyle> StringToExcelRangeFontStyleMap =
            new Dictionary<string, ExcelRangeFontStyle>
            {
                { "Regular", ExcelRangeFontStyle.Regular },
                { "Italic", ExcelRangeFontStyle.Italic },
                { "Bold", ExcelRangeFontStyle.Bold },
                { "Bold Italic", ExcelRangeFontStyle.BoldItalic },
            };

        /// <summary>
        /// Covers all five underline styles, including the two accounting variants. None maps to
        /// the explicit no-underline constant.
        /// </summary>
        internal static readonly Dictionary<ExcelRangeUnderlineStyle, XlUnderlineStyle> ExcelRangeUnderlineToInteropMap =
            new Dictionary<ExcelRangeUnderlineStyle, XlUnderlineStyle>
            {
                { ExcelRangeUnderlineStyle.None, XlUnderlineStyle.xlUnderlineStyleNone },
                { ExcelRangeUnderlineStyle.Single, XlUnderlineStyle.xlUnderlineStyleSingle },
                { ExcelRangeUnderlineStyle.Double, XlUnderlineStyle.xlUnderlineStyleDouble },
                { ExcelRangeUnderlineStyle.SingleAccounting, XlUnderlineStyle.xlUnderlineStyleSingleAccounting },
                { ExcelRangeUnderlineStyle.DoubleAccounting, XlUnderlineStyle.xlUnderlineStyleDoubleAccounting }
            };

        /// <summary>
        /// Reverse of the underline map, holding the same five pairs.
        /// </summary>
        internal static readonly Dictionary<XlUnderlineStyle, ExcelRangeUnderlineStyle> InteropToExcelRangeUnderlineMap =
            new Dictionary<XlUnderlineStyle, ExcelRangeUnderlineStyle>
            {
                { XlUnderlineStyle.xlUnderlineStyleNone, ExcelRangeUnderlineStyle.None },
                { XlUnderlineStyle.xlUnderlineStyleSingle, ExcelRangeUnderlineStyle.Single },
                { XlUnderlineStyle.xlUnderlineStyleDouble, ExcelRangeUnderlineStyle.Double },
                { XlUnderlineStyle.xlUnderlineStyleSingleAccounting, ExcelRangeUnderlineStyle.SingleAccounting },
                { XlUnderlineStyle.xlUnderlineStyleDoubleAccounting, ExcelRangeUnderlineStyle.DoubleAccounting }
            };
    }
}
