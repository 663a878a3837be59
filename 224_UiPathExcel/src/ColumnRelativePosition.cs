/*
 * Column position relative to another: Before is 0, After is 1, both localized.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ColumnRelativePosition
{
    [LocalizedDisplayName(nameof(Resources.Before))] Before,
    [LocalizedDisplayName(nameof(Resources.After))] After
}
