/*
 * Builds the number validator that matches a property type, using reflection to choose the generic
 * NumberValidatorService argument and its format options.
 */
using System;
using System.Globalization;
using System.Linq;

using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal static class NumberValidatorFactory
    {
        public static INumberValidatorService Create(Type type, NumberFormatInfo formatInfo)
        {
            var underlyingType = type;
            if (type == typeof(TimeSpan))
            {
                // TimeSpan values are edited as non-negative doubles with decimals allowed.
                underlyingType = typeof(double);
            }
            // The generic type is built before unwrapping, so int? gets
            // NumberValidatorService<int?>, while the decimals rule below looks at int.
            var validatorType = typeof(NumberValidatorService<>).MakeGenericType(underlyingType);
            if (underlyingType.IsNullableNumeric())
            {
                underlyingType = underlyingType.GenericTypeArguments.First();
            }

            // Only float, double and decimal allow decimals, and every type other than TimeSpan
            // allows negatives.
            var options =
                type != typeof(TimeSpan) ? 
                new NumberFormatOptions
                {
                    AllowDecimals = underlyingType == typeof(float) || underlyingType == typeof(double) || underlyingType == typeof(decimal),
                    AllowNegative = true
                } 
                : new NumberFormatOptions
                {
                    AllowDecimals = true,
                    AllowNegative = false
                };

            // The arguments match the validator's (NumberFormatInfo, NumberFormatOptions)
            // constructor.
            return Activator.CreateInstance(validatorType, formatInfo, options) as INumberValidatorService;
        }
    }
}
