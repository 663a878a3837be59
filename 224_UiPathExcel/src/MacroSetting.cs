/*
 * Chooses to enable all macros, disable all, or follow Excel's own settings; EnableAll, the first
 * member, is the default value.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum MacroSetting
{
    [LocalizedDisplayName(nameof(Resources.MacroSetting_EnableAll))]
    EnableAll,
    [LocalizedDisplayName(nameof(Resources.MacroSetting_DisableAll))]
    DisableAll,
    [LocalizedDisplayName(nameof(Resources.MacroSetting_ReadFromExcelSettings))]
    ReadFromExcelSettings,
}
