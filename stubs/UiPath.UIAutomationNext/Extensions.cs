// Stand-in for the UI-automation library's general extensions (see the csproj): the ones that part 275 calls.
using System.Diagnostics;

namespace UiPath.UIAutomationNext.Extensions
{
    /// <summary>Extensions of exceptions and tasks.</summary>
    public static class ExceptionExtensions
    {
        /// <summary>Writes the exception to the trace listeners at the given level.</summary>
        public static void Trace(this Exception exception, TraceEventType eventType)
        {
            if (exception != null)
            {
                System.Diagnostics.Trace.WriteLine($"[{eventType}] {exception.GetType().Name}: {exception.Message}");
            }
        }

        /// <summary>Lets a task run on without waiting for it; a fault it ends with is traced, not thrown.</summary>
        public static void DoNotAwait(this Task task)
        {
            task?.ContinueWith(t => t.Exception?.GetBaseException().Trace(TraceEventType.Warning), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>Extensions of collections.</summary>
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static ISet<T> ToSet<T>(this IEnumerable<T> source) => new HashSet<T>(source ?? Enumerable.Empty<T>());

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source ?? Enumerable.Empty<T>())
            {
                action(item);
            }
        }

        /// <summary>The only item that matches, or the default when none or more than one does.</summary>
        public static T SingleOrDefaultSafe<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            var matches = (source ?? Enumerable.Empty<T>()).Where(predicate ?? (_ => true)).Take(2).ToList();
            return matches.Count == 1 ? matches[0] : default;
        }

        public static int RemoveWhere<T>(this List<T> list, Predicate<T> match) => list?.RemoveAll(match) ?? 0;
    }
}
