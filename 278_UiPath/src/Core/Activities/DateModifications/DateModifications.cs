namespace UiPath.Core.Activities.DateModifications
{
    // The modifications that Modify Date offers.

    /// <summary>Moves a date to the start or the end of its day, week, month or year.</summary>
    public class FindStartEndDateModification { }

    /// <summary>Moves a date to a day of the week.</summary>
    public class FindDayOfWeekDateModification { }

    /// <summary>Adds or subtracts a time period.</summary>
    public class AddSubtractTimePeriodDateModification { }
}
