using System.Globalization;
using System.Linq;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Learns the culture from the first date name that matches and then holds every later check to
    /// that culture. An instance is therefore stateful, so DefaultFormatHelper gives each caller a
    /// new one.
    /// </summary>
    internal class SemaDateTimeFormatHelper : DateTimeFormatHelper
    {
        /// <summary>
        /// There are places where expected semantic.DateTime parsing, and handle mismatched input.
        /// Expect to _infer_ the exact type, to match that actored provided input format.
        /// </summary>
        private DateTimeFormatInfo _inferredDateTimeFormatInfo;

        public static SemaDateTimeFormatHelper DefaultFormatHelper => new SemaDateTimeFormatHelper(OSCultureInfo.CurrentCulture.DateTimeFormat);

        public SemaDateTimeFormatHelper(DateTimeFormatInfo dateInfo) : base(dateInfo)
        {
            _inferredDateTimeFormatInfo = null;
        }

        /// <summary>
        /// Provides the inferred format info, or the invariant one if none was inferred.
        /// </summary>
        public DateTimeFormatInfo GetInferredDateTimeFormatInfo()
            => (_inferredDateTimeFormatInfo ?? DateTimeFormatInfo.InvariantInfo);

        /// <summary>
        /// Invariant names are tried before the wrapped culture, so a name valid in both locks the
        /// helper to invariant.
        /// </summary>
        public override bool IsFullMonthName(string value)
        {
            // Known type, return it's value:
            if (_inferredDateTimeFormatInfo is not null)
            {
                // Once inferred, only names of that culture match. With invariant inferred, a
                // later localized name returns false even when the wrapped culture knows it.
                return _inferredDateTimeFormatInfo.MonthNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase));
            }

            if (DateTimeFormatInfo.InvariantInfo.MonthNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                _inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
                return true;
            }

            if (base.IsFullMonthName(value))
            {
                _inferredDateTimeFormatInfo = _dateTimeFormatInfo;
                return true;
            }

            return false;
        }

        public override bool IsAbbreviatedMonthName(string value)
        {
            // Known type, return it's value:
            if (_inferredDateTimeFormatInfo is not null)
            {
                return _inferredDateTimeFormatInfo.AbbreviatedMonthNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase));
            }

            if (DateTimeFormatInfo.InvariantInfo.AbbreviatedMonthNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                _inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
                return true;
            }

            if (base.IsAbbreviatedMonthName(value))
            {
                _inferredDateTimeFormatInfo = _dateTimeFormatInfo;
                return true;
            }

            return false;
        }

        public override bool IsFullDayName(string value)
        {
            // Known type, return it's value:
            if (_inferredDateTimeFormatInfo is not null)
            {
                return _inferredDateTimeFormatInfo.DayNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase));
            }

            if (DateTimeFormatInfo.InvariantInfo.DayNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                _inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
                return true;
            }

            if (base.IsFullDayName(value))
            {
                _inferredDateTimeFormatInfo = _dateTimeFormatInfo;
                return true;
            }

            return false;
        }

        public override bool IsAbbreviatedDayName(string value)
        {
            // Known type, return it's value:
            if (_inferredDateTimeFormatInfo is not null)
            {
                return _inferredDateTimeFormatInfo.AbbreviatedDayNames.Any(sample
                    => string.Equals(sample, value, System.StringComparison.InvariantCultureIgnoreCase));
            }

            // Periods are stripped from the invariant samples before comparing, unlike the other
            // three checks.
            if (DateTimeFormatInfo.InvariantInfo.AbbreviatedDayNames.Any(sample
                    => string.Equals(sample.Replace(".", ""), value, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                _inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
                return true;
            }

            if (base.IsAbbreviatedDayName(value))
            {
                _inferredDateTimeFormatInfo = _dateTimeFormatInfo;
                return true;
            }

            return false;
        }
    }
}
