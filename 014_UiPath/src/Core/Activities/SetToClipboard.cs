using System.Activities;
using System.ComponentModel;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Copies the specified text to the clipboard
    /// </summary>
    public class SetToClipboard : TaskAsyncCodeActivity
    {
        ClipboardWrapper _clipboard = new ClipboardWrapper();

        /// <summary>
        /// Specifies the content to copy to the clipboard
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }


        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The text is read on the workflow thread, because the activity context is used only
            // before the background task starts.
            string text = this.Text.Get(context);
            return Task.Factory.StartNew(() =>
            {
                _clipboard.SetText(text);
            });
        }
    }
}
