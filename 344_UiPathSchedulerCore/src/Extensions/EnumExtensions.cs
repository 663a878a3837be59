using System;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The stored number of an enum value, for SQL text.
        /// </summary>
        public static int ToInt<TEnum>(this TEnum value) where TEnum : struct, Enum => Convert.ToInt32(value);
    }
}
