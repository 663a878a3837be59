/*
 * Parses and checks numeric text for type T by calling T's own static Parse overload through
 * reflection, with NumberStyles built from the format options. Validate sorts complete text into
 * valid, overflowing or badly formatted. ContainsOnlyValidSymbols is a looser check for text still
 * being typed, and also lets through lone signs, separators and unfinished exponents.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    internal class NumberValidatorService<T> : INumberValidatorService
    {
        private const char PlusChar = '+';
        private const char ExponentialChar = 'e';

        private readonly NumberFormatInfo _formatProvider;
        private readonly NumberFormatOptions _options;

        public NumberValidatorService(NumberFormatInfo formatProvider, NumberFormatOptions formatOptions)
        {
            _formatProvider = formatProvider;
            _options = formatOptions;
        }

        public bool ContainsOnlyValidSymbols(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            try
            {
                if (_options.AllowDecimals && text.Length > 1)
                {
                    // Unfinished exponent input is trimmed before parsing, so 1e and 1E+ both
                    // parse as 1; text of a single character is never trimmed.
                    text = text.ToLower().TrimEnd(PlusChar).TrimEnd(ExponentialChar);
                }
                Parse(text);
                return true;
            }
            catch (OverflowException)
            {
                // Values that are too large still consist of valid symbols; Validate reports the
                // overflow later.
                return true;
            }
            catch (FormatException)
            {
                // Text that does not parse passes only if it is exactly the positive sign, or,
                // where allowed, the negative sign or the decimal separator, such as a lone minus
                // at the start of typing.
                var validSymbol = _formatProvider.PositiveSign == text;
                if (_options.AllowNegative)
                {
                    validSymbol = validSymbol || _formatProvider.NegativeSign == text;
                }
                if (_options.AllowDecimals)
                {
                    validSymbol = validSymbol || _formatProvider.NumberDecimalSeparator == text;
                }

                return validSymbol;
            }
        }

        public T Parse(string text)
        {
            var parseMethod = GetParseMethod();

            try
            {
                // NumberStyles.None admits digits only, so a leading sign parses only when
                // negatives are allowed, and no whitespace is accepted.
                var styles = NumberStyles.None;
                if (_options.AllowDecimals)
                {
                    styles |= NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
                }
                if (_options.AllowNegative)
                {
                    styles |= NumberStyles.AllowLeadingSign;
                }

                return (T)parseMethod.Invoke(null, new object[] { text, styles, _formatProvider });
            }
            catch (TargetInvocationException e)
            {
                Trace.TraceInformation("Parse - " + e.ToString());
                // Unwrapping the reflection exception lets callers catch FormatException and
                // OverflowException directly.
                throw e.InnerException;
            }
        }

        private static MethodInfo GetParseMethod()
        {
            var type = typeof(T);
            if (type.IsNullableNumeric())
            {
                type = type.GenericTypeArguments.First();
            }

            // Takes the first public static Parse with three parameters ending in IFormatProvider,
            // looked up on the underlying type when T is nullable; the boxed result still casts
            // back to T.
            return type
              .GetMethods(BindingFlags.Static | BindingFlags.Public)
              .Where(m => m.Name == nameof(int.Parse))
              .Where(m => m.GetParameters().Length == 3)
              .Where(m => m.GetParameters().Last().ParameterType == typeof(IFormatProvider))
              .First();
        }

        public NumberValidationResult Validate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return NumberValidationResult.Valid;
            }
            try
            {
                Parse(text);
                return NumberValidationResult.Valid;
            }
            catch (OverflowException)
            {
                return NumberValidationResult.Overflow;
            }
            catch (FormatException)
            {
                return NumberValidationResult.InvalidFormat;
            }
        }
    }
}
