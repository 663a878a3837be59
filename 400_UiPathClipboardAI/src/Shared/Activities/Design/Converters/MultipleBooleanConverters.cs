using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace UiPath.Shared.Activities.Design.Converters
{
    /// <summary>
    /// Combines several bound booleans with <see cref="BoolOperator.And"/> or <see cref="BoolOperator.Or"/>; a value
    /// that is no bool counts as false.
    /// </summary>
    internal abstract class MultipleBooleanConverter : IMultiValueConverter
    {
        private readonly BoolOperator _operator;

        protected MultipleBooleanConverter(BoolOperator @operator)
        {
            _operator = @operator;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var flags = (values ?? Array.Empty<object>()).Select(v => v is bool b && b);
            return _operator == BoolOperator.And ? flags.All(f => f) : flags.Any(f => f);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>True when every bound boolean is true.</summary>
    internal class MultipleBooleanAndConverter : MultipleBooleanConverter
    {
        public MultipleBooleanAndConverter() : base(BoolOperator.And)
        {
        }
    }

    /// <summary>True when any bound boolean is true.</summary>
    internal class MultipleBooleanOrConverter : MultipleBooleanConverter
    {
        public MultipleBooleanOrConverter() : base(BoolOperator.Or)
        {
        }
    }
}
