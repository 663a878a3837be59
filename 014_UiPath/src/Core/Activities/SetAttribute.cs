/*
 * Sets a named attribute on a UI element inside a thread-pool task, then waits delayAfter
 * milliseconds. Before setting, it subscribes a Cancel handler that reports whether the workflow's
 * cancellation token has been signalled.
 */
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class SetAttribute<T> : TaskAsyncCodeActivity
    {
        public InArgument<string> AttributeName { get; set; }

        public InArgument<T> AttributeValue { get; set; }

        public InArgument<UiElement> Element { get; set; }

        public InArgument<int> DelayAfter { get; set; }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            UiElement node = this.Element.Get(context);
            string attributeName = this.AttributeName.Get(context);
            T attributeValue = this.AttributeValue.Get(context);

            // 300 ms is passed as the fallback when DelayAfter is unset.
            int delayAfter = context.GetValueOrDefault(this.DelayAfter, 300);

            return Task.Factory.StartNew(() =>
            {
                node.Cancel +=
                    (out bool cancel) =>
                    {
                        cancel = cancellationToken.IsCancellationRequested;
                    };
                node.Set(attributeName, attributeValue);
                Thread.Sleep(delayAfter);
            });
        }
    }
}
