/*
 * Time formats with or without seconds, with display names from resources; HoursMinutes is the
 * default value.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum TimeType
    {
        [LocalizedDisplayName(nameof(Resources.FormatTypeTimeHoursMinutes))]
        HoursMinutes,

        [LocalizedDisplayName(nameof(Resources.FormatTypeTimeHoursMinutesSeconds))]
        HoursMinutesSeconds
    }
}
