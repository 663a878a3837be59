/*
 * Queue item states, each on its own bit; for example, New|Failed is 1+4 = 5.
 */
using System;

namespace UiPath.Core.Activities
{
    [Flags]
    public enum QueueItemStates
    {
        /// <summary>
        /// All is 0, the empty flag set, so HasFlag(All) is always true.
        /// </summary>
        All = 0,
        New = 1,
        InProgress = 2,
        Failed = 4,
        Successful = 8,
        Abandoned = 16,
        Retried = 32,
        Deleted = 64
    }
}
