using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Argument and state checks.
    /// </summary>
    internal static class Check
    {
        public static T NotNull<T>(T value, string parameterName) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
            return value;
        }

        public static void NotEmpty<T>(IEnumerable<T> values, string parameterName)
        {
            if (values == null || !values.Any())
            {
                throw new ArgumentException($"{parameterName} cannot be empty", parameterName);
            }
        }

        public static void Positive(double value, string parameterName)
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, value, "The value must be positive");
            }
        }

        public static void Condition(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
