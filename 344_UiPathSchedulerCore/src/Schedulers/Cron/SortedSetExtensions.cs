/*
 * TailSet returns a live view of the values from the given value up to 9999999 inclusive; for
 * example, {1,5,9}.TailSet(5) gives {5,9}.
 */
using System.Collections.Generic;

namespace UiPath.Scheduler.Core.Schedulers.Cron
{
    #region Package UiPath.Scheduler.Core.Schedulers.Cron

    internal static class SortedSetExtensions
    {
        internal static SortedSet<int> TailSet(this SortedSet<int> @set, int value)
        {
            return @set.GetViewBetween(value, 9999999);
        }
    }

    #endregion
}
