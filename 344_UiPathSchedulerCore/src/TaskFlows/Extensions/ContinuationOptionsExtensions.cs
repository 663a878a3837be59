using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="ContinuationOptions"/>
    /// </summary>
    public static class ContinuationOptionsExtensions
    {

        /// <summary>
        /// Maps TaskResultStatus to the [ContinuationOptions]
        /// </summary>
        /// <param name="resultStatus"><see cref="TaskResultStatus"/></param>
        /// <returns></returns>
        public static ContinuationOptions? ToContinuationOptions(this TaskResultStatus resultStatus)
        {
            // Skipped maps to a marker value that matches no result option, and any unknown status
            // maps to null.
            return resultStatus switch
            {
                TaskResultStatus.Success => ContinuationOptions.OnSuccess,
                TaskResultStatus.Faulted => ContinuationOptions.OnFaulted,
                TaskResultStatus.Canceled => ContinuationOptions.OnCanceled,
                TaskResultStatus.Skipped => NoContinuationOptions,
                _ => null,
            };
        }

        /// <summary>
        /// Reverses the ContinuationOptions
        /// </summary>
        /// <param name="continuationOptions"><see cref="ContinuationOptions"/></param>
        /// <returns></returns>
        public static ContinuationOptions Reverse(this ContinuationOptions continuationOptions)
        {
            // None is not inverted to all options; it maps to the no-match marker instead.
            if (continuationOptions == ContinuationOptions.None)
            {
                return NoContinuationOptions;
            }
            // This gives the complement inside the three result flags. For example, OnSuccess
            // reversed gives OnFaulted | OnCanceled. Bits outside AllOptions in the input are
            // dropped.
            return AllOptions & (AllOptions ^ continuationOptions);
        }

        /// <summary>
        /// All the result based continuation options combined
        /// </summary>
        public static ContinuationOptions AllOptions { get; } = ContinuationOptions.OnSuccess | ContinuationOptions.OnFaulted | ContinuationOptions.OnCanceled;

        /// <summary>
        /// Value matching none of the result based continuation options
        /// </summary>
        public static ContinuationOptions NoContinuationOptions { get; } = (ContinuationOptions)0x40000000;
    }
}
