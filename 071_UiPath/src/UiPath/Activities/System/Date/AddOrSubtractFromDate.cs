using System;
using UiPath.Core.Activities.DateTimeUtilities;

namespace UiPath.Activities.System.Date
{
    /// <summary>Adds an amount of a unit of time to a date, or subtracts it.</summary>
    public class AddOrSubtractFromDate
    {
        public enum DateOperations { Add, Subtract }

        public static DateTime ModifyDateByTimeSpan(DateTime date, UnitsOfTime unitOfTime, int amount, DateOperations operation)
        {
            var signed = operation == DateOperations.Subtract ? -amount : amount;
            return unitOfTime switch
            {
                UnitsOfTime.Seconds => date.AddSeconds(signed),
                UnitsOfTime.Minutes => date.AddMinutes(signed),
                UnitsOfTime.Hours => date.AddHours(signed),
                UnitsOfTime.Days => date.AddDays(signed),
                UnitsOfTime.Weeks => date.AddDays(7 * signed),
                UnitsOfTime.Months => date.AddMonths(signed),
                UnitsOfTime.Quarters => date.AddMonths(3 * signed),
                UnitsOfTime.Years => date.AddYears(signed),
                _ => throw new ArgumentOutOfRangeException(nameof(unitOfTime), unitOfTime, null)
            };
        }
    }
}
