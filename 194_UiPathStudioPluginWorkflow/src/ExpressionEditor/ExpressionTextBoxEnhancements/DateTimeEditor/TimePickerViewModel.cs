/*
 * Converts a DateTime into twelve-hour hour, minute and AM/PM fields for the time picker. It
 * converts them back through GetTime. Hour and minute are nullable strings for editable combo
 * boxes. Blank input clears them and bad input keeps the previous value.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    internal class TimePickerViewModel : NotifyPropertyChangedImpl
    {
        public enum PartOfDay
        {
            AM,
            PM
        }

        public IReadOnlyList<int> Hours { get; } = new[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12};
        /// <summary>
        /// Offered choices only. Minute accepts any value from 0 to 59 that is typed in.
        /// </summary>
        public IReadOnlyList<string> Minutes { get; } = new[] {"0", "15", "30", "45"};
        public IReadOnlyList<PartOfDay> DayParts { get; } = new[] {PartOfDay.AM, PartOfDay.PM};

        private int? _hour;
        private int? _minute;
        private PartOfDay _dayPart;

        public TimePickerViewModel(System.DateTime initialValue)
        {
            // 0 maps to 12, so midnight is 12 AM. Hours 13 to 23 lose 12, so 15:00 shows 3. Hour
            // 12 stays 12 and is PM.
            _hour = initialValue.Hour == 0 ? 12 : initialValue.Hour > 12 ? initialValue.Hour - 12 : initialValue.Hour;
            _minute = initialValue.Minute;
            _dayPart = initialValue.Hour < 12 ? PartOfDay.AM : PartOfDay.PM;
        }

        public string Hour
        {
            get { return _hour?.ToString(); }
            set
            {
                SetIfChanged(GetIntValue(value, _hour, 1, 12), ref _hour);
            }
        }

        public string Minute
        {
            get { return _minute?.ToString(); }
            set
            {
                SetIfChanged(GetIntValue(value, _minute, 0, 59), ref _minute);
            }
        }

        public PartOfDay DayPart
        {
            get { return _dayPart; }
            set{
                SetIfChanged(value, ref _dayPart);
            }
        }

        public System.DateTime GetTime()
        {
            // A cleared hour counts as 12, and a cleared minute as 0.
            var hours = _hour ?? 12;
            if (_dayPart == PartOfDay.PM)
            {
                // PM adds 12 except at 12, so 3 PM gives 15. AM 12 becomes 0.
                hours = hours == 12 ? 12 : 12 + hours;
            }
            else if (hours == 12)
            {
                hours = 0;
            }

            // The date part is the last day of the largest year. Callers use only the time parts.
            return new System.DateTime(System.DateTime.MaxValue.Year, System.DateTime.MaxValue.Month, System.DateTime.MaxValue.Day, hours, _minute ?? 0, 0);
        }

        private int? GetIntValue(string value, int? _field, int minValue, int maxValue)
        {
            // Blank or whitespace input clears the field to null.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            int newValue;
            var isParsable = int.TryParse(value, out newValue);
            if (isParsable && newValue >= minValue && newValue <= maxValue)
                return newValue;

            // Unparsable or out-of-range input keeps the old value. For example, minute "75"
            // leaves the minute unchanged.
            return _field;
        }
    }
}
