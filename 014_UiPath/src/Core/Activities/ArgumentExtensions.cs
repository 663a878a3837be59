/*
 * Reads an in-argument and returns null for a null value or, unless allowEmpty is true, for a
 * blank string or an enumerable that yields no items. Any other value is returned unchanged.
 */
using System.Activities;
using System.Collections;

namespace UiPath.Core.Activities
{
    public static class ArgumentExtensions
    {
        public static T GetIfNotNullOrEmpty<T>(this InArgument<T> inArgument, ActivityContext context, bool allowEmpty = false) where T : class
        {
            var @value = inArgument.Get(context);

            if (@value == null)
            {
                return null;
            }

            if (!allowEmpty)
            {
                if (@value is string s && Utils.IsNullOrWhiteSpace(s))
                {
                    return null;
                }

                if (@value is IEnumerable e && !e.GetEnumerator().MoveNext())
                {
                    return null;
                }
            }

            return @value;
        }
    }
}
