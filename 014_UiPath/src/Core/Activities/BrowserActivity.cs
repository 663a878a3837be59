/*
 * Base class for browser activities. ExecuteAsync takes the Browser argument or, if that is null,
 * the browser from the enclosing context, and then runs the subclass's ExecuteBrowserAction on a
 * new task.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    public abstract class BrowserActivity : TaskAsyncCodeActivity
    {
        /// <summary>
        ///     Represents the browser being automated.
        /// </summary>
        [Category("Input")]
        [OverloadGroup("Browser")]
        public InArgument<Browser> Browser { get; set; }

        protected abstract void ExecuteBrowserAction(Browser browser);

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var browser = Browser.Get(context) ?? context.GetContextBrowser();
            if (browser == null)
            {
                // Thrown on the workflow thread before any task starts, so a missing browser fails
                // right away.
                throw new BrowserNotSetException();
            }

            return Task.Factory.StartNew(() =>
            {
                ExecuteBrowserAction(browser);
            });
        }
    }
}
