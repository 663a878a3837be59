/*
 * Reads the whole text of a file document on a thread-pool task after the base class opens it.
 * EndExecute then writes the string to the Text output.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Word.Activities
{
    public class DocumentReadText : DocumentActivity
    {
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("TextDisplayName")]
        public OutArgument<string> Text { get; set; }

        protected override Task<Task<object>> ExecuteAsync(AsyncCodeActivityContext context, Task initializeDocumentTask)
        {
            return initializeDocumentTask
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        throw t.Exception;

                    return Task.Factory.StartNew(() =>
                    {
                        var result = ReadTextInternal(Document);
                        return (object)result;
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                });
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // The base runs first, so the document is closed and any fault is rethrown before the
            // output is touched. A faulted run never reaches Text.Set.
            base.EndExecute(context, result);

            var task = result as Task<object>;
            try
            {
                // task.Result holds the boxed string produced by ReadTextInternal.
                Text.Set(context, task.Result);
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
        }

        internal static string ReadTextInternal(FileDocument document)
        {
            return document.ReadText();
        }
    }
}
