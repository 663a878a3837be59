using System;
using System.Collections;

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

        public static void NotEmpty(ICollection value, string parameterName)
        {
            NotNull(value, parameterName);
            if (value.Count == 0)
                throw new ArgumentException("The collection cannot be empty.", parameterName);
        }
    }
}
