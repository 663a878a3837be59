/*
 * Produces short localized preview text for expressions of type TimeSpan or DateTime, returning
 * null when the expression cannot be parsed. The expression type is compared with the
 * assembly-qualified type names, and the value is parsed through the ExpressionUtils extensions.
 * The text is then wrapped in a SimpleExpressionPreview. A time span with exactly one non-zero
 * part uses that unit's resource string, and any other span shows days plus hh:mm:ss. A date uses
 * the DatePreviewFormat resource with a localized month name, and a 12-hour time follows when a
 * time was given.
 */
using System;
using System.Text;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal class TimeAndDatePreviewProvider : ExpressionPreviewProvider
    {
        /// <summary>
        /// These are compared with ExpressionType as exact strings, so a type name from a different
        /// assembly version does not match.
        /// </summary>
        private static string timeSpanTypeName = typeof(TimeSpan).AssemblyQualifiedName;
        private static string dateTimeTypeName = typeof(DateTime).AssemblyQualifiedName;

        /// <summary>
        /// The order matches the array built in GetSingleNonZeroTimeSpanPart, so an array index
        /// casts straight to its part. None must stay last, outside the indexed range.
        /// </summary>
        private enum TimeSpanPart
        {
            Days,
            Hours,
            Minutes,
            Seconds,
            Milliseconds,
            None
        }

        public override ExpressionPreview? GetPreviewFor(UiPathExpression expression)
        {
            if (expression.ExpressionType == timeSpanTypeName)
            {
                if (expression.TryParseTimeSpan(out var value))
                {
                    var previewText = GetPreviewFor(value);
                    if (previewText != null)
                    {
                        return new SimpleExpressionPreview
                        {
                            Preview = previewText
                        };
                    }
                }
            }
            else if (expression.ExpressionType == dateTimeTypeName)
            {
                if (expression.TryParseDateTime(out var dt, out var hasDate, out var hasTime) && (hasDate || hasTime))
                {
                    return new SimpleExpressionPreview
                    {
                        Preview = GetPreviewFor(dt, hasDate, hasTime)
                    };
                }
            }
            return null;
        }

        internal string GetPreviewFor(DateTime dt, bool showDate, bool showTime)
        {
            if (showDate || showTime) //only if there's a date or time component
            {
                var sb = new StringBuilder();

                if (showDate)
                {
                    // The format gets the localized month name, the day and the year as arguments
                    // 0, 1 and 2. The trailing space separates the date from any time that
                    // follows.
                    sb.Append(string.Format(strings.DatePreviewFormat, ((Month)dt.Month).LocalizedDescriptionAttribute(), dt.Day, dt.Year) + " ");
                }

                if (showTime)
                {
                    sb.Append(GetTimePreview(dt));
                }

                return sb.ToString();
            }
            return null;
        }

        internal string GetPreviewFor(TimeSpan ts)
        {
            var sb = new StringBuilder();

            (TimeSpanPart timeSpanPart, int timeValue) singleTimeSpanPart = GetSingleNonZeroTimeSpanPart(ts);
            // For example, two hours has only Hours non-zero, so TimeSpanPreview_Hours is
            // formatted with 2.
            if (singleTimeSpanPart.timeSpanPart != TimeSpanPart.None)
            {
                sb.Append(GetTimePartPreviewText(singleTimeSpanPart.timeSpanPart, singleTimeSpanPart.timeValue));
            }
            else //more than one time part is specified
            {
                // Days are shown only when positive, while hours, minutes and seconds always
                // appear. For example, 1 day 2 hours 30 minutes gives the days text, a space and
                // 02:30:00, and TimeSpan.Zero gives 00:00:00.
                if (ts.Days > 0)
                {
                    sb.Append(GetTimePartPreviewText(TimeSpanPart.Days, ts.Days));
                    sb.Append(" ");
                }

                sb.Append($"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}");

                // For example, 1.5 seconds has two non-zero parts and gives 00:00:01.500.
                if (ts.Milliseconds > 0)
                {
                    sb.Append($".{ts.Milliseconds:000}");
                }
            }

            if (sb.Length > 0)
            {
                return sb.ToString();
            }

            return null;
        }

        /// <summary>
        /// Uses a 12-hour clock with a culture-dependent AM/PM designator, and shows seconds and
        /// milliseconds only when non-zero. For example, 14:30:00 gives 02:30 PM in an English
        /// culture.
        /// </summary>
        private string GetTimePreview(DateTime dt)
        {
            if (dt.Millisecond > 0)
            {
                return dt.ToString("hh:mm:ss.fff tt");
            }
            else if (dt.Second > 0)
            {
                return dt.ToString("hh:mm:ss tt");
            }
            else
            {
                return dt.ToString("hh:mm tt");
            }
        }

        /// <summary>
        /// search for the single non-zero component of the TimeSpan
        /// </summary>
        /// <param name="ts"></param>
        /// <returns>the time part and it's value or a time part of "None" if not exactly one part is non-zero</returns>
        private (TimeSpanPart, int) GetSingleNonZeroTimeSpanPart(TimeSpan ts)
        {
            TimeSpanPart resultTimeSpanPart = TimeSpanPart.None;
            // Only positive parts count, so a negative span, whose parts are all zero or negative,
            // gives None. For example, 90 minutes has Hours 1 and Minutes 30, so the loop stops at
            // the second part and None is returned.
            int[] timePartValues = new int[] { ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds };

            for (int i = 0; i < timePartValues.Length; i++)
            {
                if (timePartValues[i] > 0)
                {
                    if (resultTimeSpanPart != TimeSpanPart.None)
                    {
                        // if we find a second non-zero time part we can return immediately, because we want to have exactly one value.
                        resultTimeSpanPart = TimeSpanPart.None;
                        break;
                    }
                    resultTimeSpanPart = (TimeSpanPart)i;
                }
            }

            if (resultTimeSpanPart == TimeSpanPart.None)
            {
                return (TimeSpanPart.None, -1);
            }

            return (resultTimeSpanPart, timePartValues[(int)resultTimeSpanPart]); //i is implicit TimeSpanPart
        }

        /// <summary>
        /// Each unit's resource string gets the value as argument 0, and None returns null.
        /// </summary>
        private string GetTimePartPreviewText(TimeSpanPart timeSpanPart, int timeValue)
        {
            switch (timeSpanPart)
            {
                case TimeSpanPart.Days:
                    return string.Format(strings.TimeSpanPreview_Days, timeValue);
                case TimeSpanPart.Hours:
                    return string.Format(strings.TimeSpanPreview_Hours, timeValue);
                case TimeSpanPart.Minutes:
                    return string.Format(strings.TimeSpanPreview_Minutes, timeValue);
                case TimeSpanPart.Seconds:
                    return string.Format(strings.TimeSpanPreview_Seconds, timeValue);
                case TimeSpanPart.Milliseconds:
                    return string.Format(strings.TimeSpanPreview_Milliseconds, timeValue);
                default:
                    return null;
            }

        }
    }
}
