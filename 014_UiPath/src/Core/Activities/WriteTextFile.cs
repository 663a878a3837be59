/*
 * Writes text to a file on a background delegate, replacing any existing content. BeginExecute
 * reads the arguments on the workflow thread, starts the write with BeginInvoke and keeps the
 * delegate in UserState; EndExecute takes the same delegate back to call EndInvoke, which surfaces
 * any exception from the write.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Text;
using System.IO;

namespace UiPath.Core.Activities
{
    public class WriteTextFile : AsyncCodeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> FileName { get; set; }

        [Category("File")]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            string encoding = Encoding.Get(context);
            string fileName = FileName.Get(context);
            string text = Text.Get(context);
            Action executeAsyncDelegate = () => ExecuteAsync(fileName, text, encoding);
            context.UserState = executeAsyncDelegate;
            return executeAsyncDelegate.BeginInvoke(callback, state);
        }

        protected void ExecuteAsync(string fileName, string text, string encodingStr)
        {
            var action = new Action(() =>
            {
                // A blank Encoding uses File.WriteAllText's default UTF-8; otherwise the trimmed
                // name, such as " utf-16 " becoming "utf-16", is resolved with
                // Encoding.GetEncoding.
                if (!string.IsNullOrWhiteSpace(encodingStr))
                {
                    var encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
                    File.WriteAllText(fileName, text, encoding);
                }
                else
                {
                    File.WriteAllText(fileName, text);
                }
            });
            // The write is handed to Retry.Do rather than run once directly.
            Retry.Do(action, 50, 3);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            Action executeAsyncDelegate = (Action)context.UserState;
            executeAsyncDelegate.EndInvoke(result);
        }
    }
}
