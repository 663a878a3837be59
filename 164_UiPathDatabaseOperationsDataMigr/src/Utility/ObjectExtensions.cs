using System;
using System.Globalization;
using UiPath.DatabaseOperations.DataMigration.Exporter;

namespace UiPath.DatabaseOperations.DataMigration.Utility
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts a value, as read back from an export's JSON, to a column's CLR type: numbers to the
        /// column's numeric type, text to GUIDs, dates, times and enums, base64 text to bytes. An
        /// external-file placeholder stays text, stored as its encoded bytes in a binary column.
        /// Returns false when the value can't be converted.
        /// </summary>
        public static bool TryConvertObject(this object value, Type targetType, out object converted)
        {
            converted = null;
            if (value == null)
            {
                return !targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null;
            }

            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                converted = value;
                return true;
            }

            try
            {
                var text = value as string;
                if (type == typeof(byte[]) && text != null)
                {
                    converted = text.StartsWith(ExporterConstants.ExternalFilePrefix, StringComparison.Ordinal)
                        ? DefaultValues.Encoding.GetBytes(text)
                        : Convert.FromBase64String(text);
                }
                else if (type == typeof(Guid))
                {
                    converted = value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
                }
                else if (type == typeof(DateTimeOffset))
                {
                    converted = value is DateTime dateTime
                        ? new DateTimeOffset(dateTime)
                        : DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
                }
                else if (type == typeof(TimeSpan))
                {
                    converted = TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
                }
                else if (type.IsEnum)
                {
                    converted = text != null ? Enum.Parse(type, text) : Enum.ToObject(type, value);
                }
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                converted = null;
                return false;
            }
        }
    }
}
