using System.Activities;
using System.ComponentModel;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Retrieves the current content of the clipboard
    /// </summary>
    public class GetFromClipboard : TaskAsyncCodeActivityWithResult<string>
    {
        ClipboardWrapper _clipboard = new ClipboardWrapper();

        /// <summary>
        /// Specifies the copied stored content
        /// </summary>
        [Category("Output")]
        public OutArgument Result { get; set; }

        /// <summary>
        /// Specifies the timespan to wait for clipboard content, in milliseconds. The default value is 5000 ms.
        /// </summary>
        [Category("Input")]
        public InArgument<int> TimeoutMS { get; set; }

        public GetFromClipboard()
        {
            // The default of 5000 applies whenever this constructor runs. 30000 below is used only
            // if the argument has no expression.
            this.TimeoutMS = new InArgument<int>(5000);
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Result is untyped, so it is registered at runtime with the argument's own type.
            metadata.CacheOutArgument(Result, "Result");
        }

        protected override Task<string> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            int timeout = context.GetValueOrDefault(TimeoutMS, 30000);
            return Task.Factory.StartNew(() =>
            {
                return _clipboard.GetText(false, timeout);
            });
        }

        protected override void OutputResult(AsyncCodeActivityContext context, string result)
        {
            context.SetOutArgument(Result, result);
        }
    }
}
