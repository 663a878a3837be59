using System;
using System.Text;

namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// Hands out one reusable string builder per thread, so text built often in small pieces does
    /// not allocate a new builder each time. Builders larger than <see cref="MaxBuilderSize"/> are
    /// not kept.
    /// </summary>
    internal static class StringBuilderCache
    {
        public const int MaxBuilderSize = 360;
        private const int DefaultCapacity = 16;

        [ThreadStatic]
        private static StringBuilder t_cachedInstance;

        public static StringBuilder Acquire(int capacity = DefaultCapacity)
        {
            if (capacity <= MaxBuilderSize)
            {
                var builder = t_cachedInstance;
                if (builder != null && capacity <= builder.Capacity)
                {
                    t_cachedInstance = null;
                    builder.Clear();
                    return builder;
                }
            }

            return new StringBuilder(capacity);
        }

        public static void Release(StringBuilder builder)
        {
            if (builder.Capacity <= MaxBuilderSize)
            {
                t_cachedInstance = builder;
            }
        }

        public static string GetStringAndRelease(StringBuilder builder)
        {
            var result = builder.ToString();
            Release(builder);
            return result;
        }
    }
}
