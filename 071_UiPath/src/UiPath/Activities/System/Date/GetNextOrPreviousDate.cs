using System;
using UiPath.Core.Activities.DateTimeUtilities;

namespace UiPath.Activities.System.Date
{
    public enum GetNextOrPreviousOperations { Next, Previous }

    /// <summary>
    /// The start of the next or previous unit of time from a date (the next minute, hour, day, week,
    /// month, quarter or year), or the next or previous given day of the week.
    /// </summary>
    public class GetNextOrPreviousDate
    {
        public static DateTime GetNextOrPreviousFromDate(DateTime date, GetNextOrPreviousOperations operation, UnitsOfTime unitOfTime, DayOfWeek dayOfWeek)
        {
            var step = operation == GetNextOrPreviousOperations.Next ? 1 : -1;
            switch (unitOfTime)
            {
                case UnitsOfTime.Seconds:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind).AddSeconds(step);
                case UnitsOfTime.Minutes:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind).AddMinutes(step);
                case UnitsOfTime.Hours:
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0, date.Kind).AddHours(step);
                case UnitsOfTime.Days:
                    return date.Date.AddDays(step);
                case UnitsOfTime.DayOfTheWeek:
                    {
                        var days = ((int)dayOfWeek - (int)date.DayOfWeek + 7) % 7;
                        if (step < 0)
                            days = days == 0 ? -7 : days - 7;
                        else if (days == 0)
                            days = 7;
                        return date.Date.AddDays(days);
                    }
                case UnitsOfTime.Weeks:
                    {
                        var firstDay = global::System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                        var weekStart = date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDay + 7) % 7));
                        return weekStart.AddDays(7 * step);
                    }
                case UnitsOfTime.Months:
                    return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind).AddMonths(step);
                case UnitsOfTime.Quarters:
                    return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1, 0, 0, 0, date.Kind).AddMonths(3 * step);
                case UnitsOfTime.Years:
                    return new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind).AddYears(step);
                default:
                    throw new ArgumentOutOfRangeException(nameof(unitOfTime), unitOfTime, null);
            }
        }
    }
}
