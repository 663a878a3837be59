/*
 * Immutable description of a date/time field: its type, which component it holds, its format info,
 * and optional min and max dates kept as unparsed strings.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    internal class DateTimeInfo : IDateTimeInfo
    {
        public DateTimeInfo(DateTimeType type, DateTimeComponentType componentType, SemaDateTimeFormatInfo formatInfo, string maxDate = null, string minDate = null)
        {
            this.Type = type;
            this.ComponentType = componentType;
            this.FormatInfo = formatInfo;
            this.MaxDate = maxDate;
            this.MinDate = minDate;
        }

        public DateTimeType Type { get; }
        public DateTimeComponentType ComponentType { get; }
        public SemaDateTimeFormatInfo FormatInfo { get; }
        public string MaxDate { get; }
        public string MinDate { get; }

        /// <summary>
        /// A null FormatInfo prints as an empty Format value instead of throwing, because of the
        /// null-conditional access.
        /// </summary>
        public override string ToString() => $"Type={this.Type}, Component={this.ComponentType}, Format={this.FormatInfo?.Format}, MaxDate={this.MaxDate}, MinDate={this.MinDate}";
    }
}
