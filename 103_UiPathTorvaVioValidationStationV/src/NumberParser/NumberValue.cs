/*
 * Holds a parsed number with percent and currency flags; NotANumber marks input that could not be
 * parsed.
 */
namespace UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser
{
    internal struct NumberValue
    {
        public static readonly NumberValue NotANumber = new NumberValue(double.NaN, false, false);
        public readonly double Value;
        public readonly bool IsPercent;
        public readonly bool IsCurrency;

        public NumberValue(double value, bool isPercent, bool isCurrency)
        {
            this.Value = value;
            this.IsPercent = isPercent;
            this.IsCurrency = isCurrency;
        }

        /// <summary>
        /// Returns the longer of default and two-decimal "F" formatting, both in the current
        /// culture, and the default on a tie. So 3 gives "3.00", 0.125 gives "0.125", and 1E+20
        /// gives "100000000000000000000.00". NaN and infinity give an empty string.
        /// </summary>
        internal string ToDerivedValue()
        {
            if (double.IsNaN(Value) || double.IsInfinity(Value))
            {
                return string.Empty;
            }

            var shortValue = Value.ToString();
            var longValue = Value.ToString("F");
            if (longValue.Length <= shortValue.Length)
            {
                return shortValue;
            }

            return longValue;
        }
    }
}
