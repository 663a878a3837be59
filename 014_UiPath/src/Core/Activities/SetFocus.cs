using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Set focus on UiElement.
    /// </summary>
    public class SetFocus : TargetAsyncActivity
    {
        /// <summary>
        ///     Delay period (milliseconds) after action.
        /// </summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }


        /// <summary>
        ///     Delay period (miliseconds) before the required action is performed.
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }


        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Unset delays default to 200 ms before the search and 300 ms after focusing; DelayMS
            // is shown as "DelayAfter".
            var delayBefore = DelayBefore.GetValueOrDefault(context, 200);
            var delayAfter = DelayMS.GetValueOrDefault(context, 300);
            return Target.GetElementAsync(context, cancellationToken, delayBefore).Then(element =>
            {
                element.SetFocus();
                // The wait after focusing runs on the same task, so the activity finishes only
                // once it has elapsed.
                Thread.Sleep(delayAfter);
            });
        }
    }
}
