namespace UiPath.Core.Activities.DateTimeUtilities
{
    /// <summary>The units of time that the date activities add, subtract or move to.</summary>
    public enum UnitsOfTime
    {
        Seconds,
        Minutes,
        Hours,
        Days,
        DayOfTheWeek,
        Weeks,
        Months,
        Quarters,
        Years
    }
}
