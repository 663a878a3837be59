using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared
{
    /// <summary>
    /// The plug-in's enum helpers.
    /// </summary>
    internal static class EnumUtils
    {
        /// <summary>
        /// Every value that the enum declares, in declaration order.
        /// </summary>
        public static IEnumerable<T> EnumerateValues<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
