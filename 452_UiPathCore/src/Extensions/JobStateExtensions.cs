/*
 * Classifies job states. Successful, Faulted and Canceled count as final, and Canceling and
 * Terminating count as canceling. A state can match at most one of the two groups.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Enums;

namespace UiPath.Core.Extensions
{
    public static class JobStateExtensions
    {
        /// <summary>
        /// The iterators are rebuilt on every call and scanned linearly, so each check makes at
        /// most three comparisons.
        /// </summary>
        private static IEnumerable<JobState> GetCanceling()
        {
            yield return JobState.Canceling;
            yield return JobState.Terminating;
        }

        private static IEnumerable<JobState> GetFinals()
        {
            yield return JobState.Successful;
            yield return JobState.Faulted;
            yield return JobState.Canceled;
        }

        public static bool IsFinal(this JobState state)
        {
            return GetFinals().Contains(state);
        }

        public static bool IsCanceling(this JobState state)
        {
            return GetCanceling().Contains(state);
        }
    }
}
