/*
 * Vertical alignments for range cells, named after Excel's constants but numbered 0 to 4 by
 * position, not by Excel's values.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelRangeVerticalAlignment
{
    [LocalizedDisplayName(nameof(Resources.xlVAlignTop))] xlVAlignTop,
    [LocalizedDisplayName(nameof(Resources.xlVAlignCenter))] xlVAlignCenter,
    [LocalizedDisplayName(nameof(Resources.xlVAlignBottom))] xlVAlignBottom,
    [LocalizedDisplayName(nameof(Resources.xlVAlignJustify))] xlVAlignJustify,
    [LocalizedDisplayName(nameof(Resources.xlVAlignDistributed))] xlVAlignDistributed
}
