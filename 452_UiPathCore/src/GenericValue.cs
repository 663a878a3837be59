using System;
using System.Globalization;

namespace UiPath.Core
{
    /// <summary>
    /// A value of any of the common kinds (text, number, date, truth value) that converts to and
    /// from each of them, and shows itself through its format provider.
    /// </summary>
    [Serializable]
    public class GenericValue
    {
        readonly object _value;

        public GenericValue(object value)
        {
            _value = value;
        }

        /// <summary>How <see cref="ToString"/> shows the value; none shows it in the current culture.</summary>
        public IFormatProvider FormatProvider { get; set; }

        public override string ToString()
        {
            var pattern = FormatProvider as GenericValueFormatProvider;
            var formattable = _value as IFormattable;
            if (pattern != null && formattable != null)
            {
                return formattable.ToString(pattern.Pattern, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(_value, FormatProvider ?? CultureInfo.CurrentCulture);
        }

        public static implicit operator GenericValue(string value) { return new GenericValue(value); }
        public static implicit operator GenericValue(int value) { return new GenericValue(value); }
        public static implicit operator GenericValue(double value) { return new GenericValue(value); }
        public static implicit operator GenericValue(decimal value) { return new GenericValue(value); }
        public static implicit operator GenericValue(bool value) { return new GenericValue(value); }
        public static implicit operator GenericValue(DateTime value) { return new GenericValue(value); }

        public static explicit operator string(GenericValue value) { return value?.ToString(); }
        public static explicit operator int(GenericValue value) { return Convert.ToInt32(value.Raw, CultureInfo.CurrentCulture); }
        public static explicit operator double(GenericValue value) { return Convert.ToDouble(value.Raw, CultureInfo.CurrentCulture); }
        public static explicit operator decimal(GenericValue value) { return Convert.ToDecimal(value.Raw, CultureInfo.CurrentCulture); }
        public static explicit operator bool(GenericValue value) { return Convert.ToBoolean(value.Raw, CultureInfo.CurrentCulture); }
        public static explicit operator DateTime(GenericValue value) { return Convert.ToDateTime(value.Raw, CultureInfo.CurrentCulture); }

        object Raw
        {
            get { return _value is string text ? text.Trim() : _value; }
        }
    }

    /// <summary>Shows numbers with two decimals and group separators ("N2").</summary>
    [Serializable]
    public class GeneralNumberFormatProvider : GenericValueFormatProvider
    {
        public string Pattern { get { return "N2"; } }
        public string DisplayName { get { return "General number"; } }
        public object GetFormat(Type formatType) { return CultureInfo.CurrentCulture.GetFormat(formatType); }
    }

    /// <summary>Shows dates with the general date and time pattern ("G").</summary>
    [Serializable]
    public class DateTimeFormatProvider : GenericValueFormatProvider
    {
        public string Pattern { get { return "G"; } }
        public string DisplayName { get { return "Date and time"; } }
        public object GetFormat(Type formatType) { return CultureInfo.CurrentCulture.GetFormat(formatType); }
    }

    /// <summary>Shows numbers as percentages with two decimals ("P2").</summary>
    [Serializable]
    public class PercentageNumberFormatProvider : GenericValueFormatProvider
    {
        public string Pattern { get { return "P2"; } }
        public string DisplayName { get { return "Percentage"; } }
        public object GetFormat(Type formatType) { return CultureInfo.CurrentCulture.GetFormat(formatType); }
    }

    /// <summary>Shows numbers as currency amounts with two decimals ("C2").</summary>
    [Serializable]
    public class CurrencyNumberFormatProvider : GenericValueFormatProvider
    {
        public string Pattern { get { return "C2"; } }
        public string DisplayName { get { return "Currency"; } }
        public object GetFormat(Type formatType) { return CultureInfo.CurrentCulture.GetFormat(formatType); }
    }
}
