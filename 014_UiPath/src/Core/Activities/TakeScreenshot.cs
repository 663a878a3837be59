using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Take a screenshot of the UiElement.
    /// </summary>
    public class TakeScreenshot : TargetAsyncActivity<Image>
    {
        /// <summary>
        ///     An image containing the screenshot of the targeted UiElement.
        /// </summary>
        [Category("Output")]
        public OutArgument<Image> Screenshot { get; set; }


        /// <summary>
        ///     Delay period (milliseconds) before the UiElement screenshot is taken.
        /// </summary>
        [Category("Options")]
        public InArgument<int> WaitBefore { get; set; }


        protected override void OutputResult(AsyncCodeActivityContext context, Image result)
        {
            Screenshot.Set(context, result);
        }

        protected override Task<Image> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // When WaitBefore is unset, the wait after bringing the element forward is 300 ms.
            var delay = WaitBefore.GetValueOrDefault(context, 300);
            return Target.GetElementAsync(context, cancellationToken).Then(element =>
            {
                // Bringing the element forward is best effort: any failure is ignored and the
                // screenshot is still taken, but the wait is skipped if BringToForeground throws.
                try
                {
                    element.BringToForeground();
                    Thread.Sleep(delay);
                }
                catch (Exception)
                {
                }
                var screenshot = element.Screenshot();
                return screenshot;
            });
        }
    }
}
