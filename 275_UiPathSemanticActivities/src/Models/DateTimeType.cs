namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// None, the default, marks an element that holds no date or time.
    /// </summary>
    internal enum DateTimeType
    {
        None,

        /// <summary>
        /// Date or Time component
        /// </summary>
        Component,

        /// <summary>
        /// Date only
        /// </summary>
        Date,

        /// <summary>
        /// Standard HTML DATE element
        /// </summary>
        DateStandardType,

        /// <summary>
        /// Standard HTML TIME element
        /// </summary>
        TimeStandardType,

        /// <summary>
        /// Standard HTML WEEK element
        /// </summary>
        WeekStandardType,

        /// <summary>
        /// Standard HTML MONTH element
        /// </summary>
        MonthStandardType,

        /// <summary>
        /// Standard HTML DATETIME-LOCAL element
        /// </summary>
        DatetimeLocalStandardType,

        /// <summary>
        /// Date range element
        /// </summary>
        DateRange
    }
}
