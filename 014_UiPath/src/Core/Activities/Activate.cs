/*
 * Resolves the target UI element after a pre-delay, brings it to the foreground, then pauses for
 * the after-delay before the returned task completes.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace UiPath.Core.Activities
{
    public class Activate : TargetAsyncActivity
    {
        /// <summary>
        /// Default delay after activity is 300 MS
        /// </summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        /// <summary>
        /// Default is 200 MS.
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The 200 ms default is passed to GetElementAsync, so the wait happens before the
            // element is looked up.
            var delayBefore = context.GetValueOrDefault(this.DelayBefore, 200);
            var delayAfter = context.GetValueOrDefault(this.DelayMS, 300);
            return this.Target.GetElementAsync(context, cancellationToken, delayBefore)
                       .Then(element =>
                             {
                                 element.BringToForeground();
                                 // Thread.Sleep blocks the thread running the continuation, so the
                                 // task finishes only after the pause (300 ms when DelayMS is
                                 // unset).
                                 Thread.Sleep(delayAfter);
                             });
        }
    }
}
