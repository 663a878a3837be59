using System;

namespace UiPath.Studio.Shared.UI.Extensions
{
    /// <summary>
    /// Null-safe steps of the activity icon lookup (Services/ActivityIconFinder.cs).
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary>
        /// The selector's result for a value; the default (null) for a null value, without calling the selector.
        /// </summary>
        public static TResult TryGet<T, TResult>(this T value, Func<T, TResult> selector) where T : class
        {
            return value == null ? default : selector(value);
        }
    }
}
