/*
 * Lets callers probe a queue or stack without catching exceptions, so the expression parser can
 * drain them in while loops. Also picks one value of a named field out of a data context.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.BusinessRules;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Expressions
{
    internal static class Extensions
    {
        /// <summary>
        /// Returns false and sets item to default(T) when the queue is empty, instead of throwing
        /// as Dequeue would.
        /// </summary>
        public static bool TryDequeue<T>(this Queue<T> target, out T item)
        {
            if (target.Count == 0)
            {
                item = default(T);
                return false;
            }

            item = target.Dequeue();
            return true;
        }

        public static bool TryPop<T>(this Stack<T> target, out T item)

        {
            if (target.Count == 0)
            {
                item = default(T);
                return false;
            }

            item = target.Pop();
            return true;
        }

        public static bool TryPeek<T>(this Stack<T> target, out T item)

        {
            if (target.Count == 0)
            {
                item = default(T);
                return false;
            }

            item = target.Peek();
            return true;
        }

        /// <summary>
        /// Yields null when GetValues returns null or no values; otherwise indexes directly, e.g.
        /// index 1 of three values returns the second.
        /// </summary>
        public static FieldValue GetValue(this IDataContext context, string name, int indexValue)
        {
            var values = context.GetValues(name);

            if (values == null || !values.Any())
            {
                return null;
            }

            return values[indexValue];
        }
    }
}
