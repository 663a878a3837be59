using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// All is the default value 0; Values, Formulas and Formats limit pasting to a single aspect of the cells, and
/// SkipBlanks pastes everything but leaves the destination's cells under blank source cells as they were.
/// </summary>
public enum CopyPasteRangeOptions
{
    [LocalizedDisplayName(nameof(Resources.CopyPasteRangeAll))] All,
    [LocalizedDisplayName(nameof(Resources.Values))] Values,
    [LocalizedDisplayName(nameof(Resources.Formulas))] Formulas,
    [LocalizedDisplayName(nameof(Resources.Formats))] Formats,
    SkipBlanks
}
