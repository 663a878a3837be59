/*
 * Appends text to a file document on a thread-pool task, ending it with a line break unless
 * NewLine is off, once the base class has opened the document. The constructor sets CreateNew, so
 * the base passes true as FileDocument's create flag.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Word.Activities
{
    public class DocumentAppendText : DocumentActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TextDisplayName")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("NewLineDisplayName")]
        [DefaultValue(true)]
        public bool NewLine { get; set; }

        public DocumentAppendText()
        {
            CreateNew = true;
            NewLine = true;
        }

        protected override Task<Task<object>> ExecuteAsync(AsyncCodeActivityContext context, Task initializeDocumentTask)
        {
            // Read here while the activity context is valid; the background task only captures the
            // string.
            var text = Text.Get(context);
            return initializeDocumentTask
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        throw t.Exception;

                    // Returns the inner task without waiting on it, and BeginExecute unwraps the
                    // nested result. TaskScheduler.Default keeps the work on the thread pool.
                    return Task.Factory.StartNew(() =>
                    {
                        AppendTextInternal(Document, text, NewLine);
                        return (object)null;
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                });
        }

        internal static void AppendTextInternal(FileDocument document, string text, bool newLine)
        {
            if (!newLine)
            {
                document.WriteText(text);
                return;
            }

            document.WriteLnText(text);
        }
    }
}
