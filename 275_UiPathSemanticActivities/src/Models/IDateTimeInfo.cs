namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Date and time details of one element; Type and ComponentType stay None unless the element is
    /// a date-time element or one of its children.
    /// </summary>
    internal interface IDateTimeInfo
    {
        /// <summary>
        /// The DateTimeType will will be a value different from None only if we are concentrating on 
        /// a DateTime element or one of its childern
        /// </summary>
        DateTimeType Type { get; }

        /// <summary>
        /// Enum of DateTimeComponentType corresponding to this element concentrated on.
        /// value will be a value different from None only if we are concentrating on 
        /// a DateTime element or one of its childern
        /// </summary>
        Enums.DateTimeComponentType ComponentType { get; }

        /// <summary>
        /// The SemaDateTimeFormatInfo corresponding to the datetimeformat of the element concentrated
        /// </summary>
        SemaDateTimeFormatInfo FormatInfo { get; }

        /// In certain cases(like in the case of DateTime(DateRange) component, the minimum date in the calendar is restricted),
        /// It will be a value different from null only if the max and min date are present and is of the value different from ""

        /// <summary>
        /// The Max date value in the date time component calendar.
        /// </summary>
        public string MaxDate { get; }

        /// <summary>
        ///  The Min date value in the date time component calendar.
        /// </summary>
        public string MinDate { get; }
    }
}
