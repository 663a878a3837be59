/*
 * Horizontal alignments for range cells, named after Excel's alignment constants, each shown with
 * a localized name.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelRangeHorizontalAlignment
{
    /// <summary>
    /// Values run 0 to 7 in list order and differ from the numbers of Excel's constants of the same
    /// names.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.xlHAlignGeneral))] xlHAlignGeneral,
    [LocalizedDisplayName(nameof(Resources.xlHAlignLeft))] xlHAlignLeft,
    [LocalizedDisplayName(nameof(Resources.xlHAlignCenter))] xlHAlignCenter,
    [LocalizedDisplayName(nameof(Resources.xlHAlignRight))] xlHAlignRight,
    [LocalizedDisplayName(nameof(Resources.xlHAlignFill))] xlHAlignFill,
    [LocalizedDisplayName(nameof(Resources.xlHAlignJustify))] xlHAlignJustify,
    [LocalizedDisplayName(nameof(Resources.xlHAlignCenterAcrossSelection))] xlHAlignCenterAcrossSelection,
    [LocalizedDisplayName(nameof(Resources.xlHAlignDistributed))] xlHAlignDistributed
}
