/*
 * Sets what happens on empty rows: stop after three in a row, stop, skip them, or process them;
 * the three-row rule is value 0, the default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum EmptyRowBehavior
{
    [LocalizedDisplayName(nameof(Resources.EmptyRowBehavior_StopAfterThreeConsecutiveEmptyRows))] StopAfterThreeConsecutiveEmptyRows,
    [LocalizedDisplayName(nameof(Resources.EmptyRowBehavior_Stop))] Stop,
    [LocalizedDisplayName(nameof(Resources.EmptyRowBehavior_Skip))] Skip,
    [LocalizedDisplayName(nameof(Resources.EmptyRowBehavior_Process))] Process
}
