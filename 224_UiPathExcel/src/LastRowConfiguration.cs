/*
 * Chooses between the last populated row and the first empty row; display names come from
 * resources.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum LastRowConfiguration
    {
        [LocalizedDisplayName(nameof(Resources.General_LastPopulatedRow))]
        LastPopulatedRow,

        [LocalizedDisplayName(nameof(Resources.General_FirstEmptyRow))]
        FirstEmptyRow
    }
}
