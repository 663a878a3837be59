using System;
using System.Globalization;

namespace UiPath.Activities.System.Date
{
    /// <summary>Writes a date as text in a format and culture (the current culture when none is given).</summary>
    public class FormatDateAsText
    {
        public static string FormatDate(DateTime date, string format, CultureInfo culture)
        {
            return date.ToString(format, culture ?? CultureInfo.CurrentCulture);
        }
    }
}
