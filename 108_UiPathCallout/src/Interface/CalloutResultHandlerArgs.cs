using UiPath.Callout.CalloutForm;

namespace UiPath.Callout.Interface
{
    /// <summary>
    /// Carries a callout outcome to handlers; FormResult is never null on a new instance, so
    /// handlers can read it after a timeout too.
    /// </summary>
    public class CalloutResultHandlerArgs
    {
        /// <summary>
        /// Result of form engine
        /// </summary>
        public FormResultArgs FormResult { get; set; } = new FormResultArgs();

        /// <summary>
        /// Flag to indicate if the callout has timed out
        /// </summary>
        public bool TimerExpired { get; set; }

        public CalloutResultHandlerArgs()
        {
        }
    }
}
