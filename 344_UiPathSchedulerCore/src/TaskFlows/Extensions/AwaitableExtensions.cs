/*
 * Runs each continuation against one awaitable and collects the non-null awaitables they return,
 * so a flow step can branch into several; if none is produced, the original awaitable is returned
 * alone.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Helper methods for flow building process.
    /// </summary>
    public static class AwaitableExtensions
    {
        public static IList<IAwaitable> ContinueMany(this IAwaitable awaitable,
            params Func<IContinuable, IAwaitable>[] continuations)
        {
            if (continuations == null || continuations.Length == 0)
            {
                return new[] { awaitable };
            }

            var list = new List<IAwaitable>(continuations.Length);
            foreach (var cont in continuations)
            {
                // The cast throws InvalidCastException if the awaitable does not implement
                // IContinuable.
                var awaiter = cont((IContinuable)awaitable);
                if (awaiter is not null)
                {
                    list.Add(awaiter);
                }
            }

            // Example: three continuations where two return null give a one-item list.
            return list.Count > 0 ? list : new[] { awaitable };
        }
    }
}
