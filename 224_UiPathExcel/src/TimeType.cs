using UiPath.Excel.Localization;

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
