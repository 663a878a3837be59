using System;
using System.Collections;
using System.Linq;

namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// Argument guards: each throws for the named argument when its rule is broken.
    /// </summary>
    internal static class Check
    {
        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
        }

        /// <summary>
        /// Null throws ArgumentNullException; an empty text or collection throws ArgumentException.
        /// </summary>
        public static void NotEmpty(string value, string parameterName)
        {
            NotNull(value, parameterName);
            if (value.Length == 0)
                throw new ArgumentException("The value cannot be empty.", parameterName);
        }

        /// <summary>
        /// A false condition throws ArgumentException with the message, formatted with the
        /// arguments when there are any.
        /// </summary>
        public static void Condition(bool condition, string message, params object[] args)
        {
            if (!condition)
                throw new ArgumentException(args == null || args.Length == 0 ? message : string.Format(message, args));
        }

        /// <summary>
        /// Zero is allowed (indexes, offsets, lengths); a negative value throws.
        /// </summary>
        public static void Positive(double value, string parameterName)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(parameterName, value, "The value cannot be negative.");
        }

        /// <summary>
        /// Zero and negative values throw.
        /// </summary>
        public static void AbsolutePositive(double value, string parameterName)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException(parameterName, value, "The value must be greater than zero.");
        }

        public static void NotEmpty(IEnumerable value, string parameterName)
        {
            NotNull(value, parameterName);
            if (!value.Cast<object>().Any())
                throw new ArgumentException("The collection cannot be empty.", parameterName);
        }
    }
}
