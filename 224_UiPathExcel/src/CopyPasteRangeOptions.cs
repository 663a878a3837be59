using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// All is the default value 0; the other members limit pasting to a single aspect of the cells.
/// </summary>
public enum CopyPasteRangeOptions
{
    [LocalizedDisplayName(nameof(Resources.CopyPasteRangeAll))] All,
    [LocalizedDisplayName(nameof(Resources.Values))] Values,
    [LocalizedDisplayName(nameof(Resources.Formulas))] Formulas,
    [LocalizedDisplayName(nameof(Resources.Formats))] Formats
}
