/*
 * Lets the TypeDescriptor system convert between ExcelValue and a fixed set of primitive, string,
 * date and time types. Conversion into ExcelValue wraps the incoming object. Conversion out
 * returns either the value itself or the object the ExcelValue was built from, and defers to the
 * base TypeConverter otherwise.
 */
using System.ComponentModel;
using System.Globalization;

namespace UiPath.Excel
{
    public class ExcelValueTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return this.IsKnownType(sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return this.IsKnownType(destinationType);
        }

        /// <summary>
        /// Passes any object, null included, to the ExcelValue constructor; CanConvertFrom is not
        /// consulted here.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return new ExcelValue(value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            // Holds when destinationType is the value's own type or derives from it, e.g. an
            // ExcelValue requested as ExcelValue comes back unchanged.
            if (value != null && value.GetType().IsAssignableFrom(destinationType))
            {
                return value;
            }

            var excelValue = (ExcelValue)value;
            // Otherwise the wrapped OriginalValue is returned when destinationType matches its
            // type the same way, e.g. an ExcelValue built from an int and requested as int.
            if (excelValue != null && excelValue.OriginalValue != null && excelValue.OriginalValue.GetType().IsAssignableFrom(destinationType))
            {
                return excelValue.OriginalValue;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        private bool IsKnownType(System.Type sourceType)
        {
            return sourceType == typeof(ExcelValue) ||
                   sourceType == typeof(string) ||
                   sourceType == typeof(char) ||
                   sourceType == typeof(byte) ||
                   sourceType == typeof(decimal) ||
                   sourceType == typeof(int) ||
                   sourceType == typeof(float) ||
                   sourceType == typeof(long) ||
                   sourceType == typeof(short) ||
                   sourceType == typeof(double) ||
                   sourceType == typeof(System.DateTime) ||
                   sourceType == typeof(System.TimeSpan) ||
                   sourceType == typeof(bool);
        }
    }
}
