/*
 * Lists the comparison and text-matching operators for a filter condition; NONE is 0, the default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelFilterOperator
{
    [LocalizedDisplayName(nameof(Resources.None))] NONE,
    /// <summary>
    /// The six comparisons pass their symbol itself as display name, where the other members pass a
    /// resource key.
    /// </summary>
    [LocalizedDisplayName("<")] LT,
    [LocalizedDisplayName(">")] GT,
    [LocalizedDisplayName("<=")] LTE,
    [LocalizedDisplayName(">=")] GTE,
    [LocalizedDisplayName("=")] EQ,
    [LocalizedDisplayName("!=")] NOTEQ,
    [LocalizedDisplayName(nameof(Resources.IsEmpty))] EMPTY,
    [LocalizedDisplayName(nameof(Resources.IsNotEmpty))] NOTEMPTY,
    /// <summary>
    /// The last six are three text matches followed by their negations in the same order.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.StartsWith))] STARTSWITH,
    [LocalizedDisplayName(nameof(Resources.EndsWith))] ENDSWITH,
    [LocalizedDisplayName(nameof(Resources.Contains))] CONTAINS,
    [LocalizedDisplayName(nameof(Resources.DoesNotStartWith))] NOTSTARTSWITH,
    [LocalizedDisplayName(nameof(Resources.DoesNotEndWith))] NOTENDSWITH,
    [LocalizedDisplayName(nameof(Resources.DoesNotContain))] NOTCONTAINS
}
