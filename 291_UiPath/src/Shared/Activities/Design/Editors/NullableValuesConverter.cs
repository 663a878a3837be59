using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace UiPath.Shared.Activities.Design.Editors
{
    /// <summary>
    /// The values that a nullable enum or boolean property can take, from its type: null (unset)
    /// first, then False and True, or the enum's members.
    /// </summary>
    public class NullableValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueType = value as Type;
            if (valueType == null)
            {
                return null;
            }

            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;
            var values = new List<object> { null };
            if (valueType.IsEnum)
            {
                values.AddRange(Enum.GetValues(valueType).Cast<object>());
            }
            else if (valueType == typeof(bool))
            {
                values.Add(false);
                values.Add(true);
            }

            return values;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
