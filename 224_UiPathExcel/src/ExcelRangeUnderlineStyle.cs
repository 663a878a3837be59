/*
 * Underline styles for a range's font, plain or accounting, single or double; None is 0 and the
 * default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelRangeUnderlineStyle
{
    [LocalizedDisplayName(nameof(Resources.UnderlineStyleNone))] None,
    [LocalizedDisplayName(nameof(Resources.UnderlineStyleSingle))] Single,
    [LocalizedDisplayName(nameof(Resources.UnderlineStyleDouble))] Double,
    [LocalizedDisplayName(nameof(Resources.UnderlineStyleSingleAccounting))] SingleAccounting,
    [LocalizedDisplayName(nameof(Resources.UnderlineStyleDoubleAccounting))] DoubleAccounting
}
