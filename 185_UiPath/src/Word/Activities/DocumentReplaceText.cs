/*
 * Replaces text in a file document on a thread-pool task after the base class opens it, and
 * reports through the Found output whether ReplaceText returned true. Search and Replace are read
 * from the context up front, before the continuation runs.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Word.Activities
{
    public class DocumentReplaceText : DocumentActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SearchDisplayName")]
        [RequiredArgument]
        public InArgument<string> Search { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ReplaceDisplayName")]
        [RequiredArgument]
        public InArgument<string> Replace { get; set; }

        [LocalizedCategory("Result")]
        [LocalizedDisplayName("FoundDisplayName")]
        public OutArgument<bool> Found { get; set; }

        protected override Task<Task<object>> ExecuteAsync(AsyncCodeActivityContext context, Task initializeDocumentTask)
        {
            var search = Search.Get(context);
            var replace = Replace.Get(context);

            return initializeDocumentTask
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        throw t.Exception;

                    return Task.Factory.StartNew(() =>
                    {
                        var result = ReplaceTextInternal(Document, search, replace);
                        return (object) result;
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                });
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // Closes the document and surfaces faults before the result is read, so Found is set
            // only from a completed run.
            base.EndExecute(context, result);

            var task = result as Task<object>;
            try
            {
                // The result is the bool that ReplaceText returned, boxed as an object by the
                // background task.
                Found.Set(context, task.Result);
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
        }

        internal static bool ReplaceTextInternal(FileDocument document, string search, string replace)
        {
            return document.ReplaceText(search, replace);
        }
    }
}
