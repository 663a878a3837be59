/*
 * Gives file-based document activities a shared asynchronous run. BeginExecute picks the document
 * path, which is either the FilePath text or a resource resolved to a local copy, and chains a
 * task that opens a FileDocument into the Document field. The subclass's ExecuteAsync continues
 * from that task and returns a nested task. BeginExecute unwraps it and hands it to the workflow
 * runtime as the IAsyncResult. EndExecute closes the document before it reports a fault or
 * cancellation, and the subclasses shown here call it before they read results.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Platform.ResourceHandling;

namespace UiPath.Word.Activities
{
    public abstract class DocumentActivity : AsyncCodeActivity
    {
        /// <summary>
        /// Set only inside the initialization continuation, so subclasses must not read it before
        /// initializeDocumentTask has completed.
        /// </summary>
        internal FileDocument Document;

        [LocalizedCategory("File")]
        [LocalizedDisplayName("FilePathDisplayName")]
        [OverloadGroup("File")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [RequiredArgument]
        [OverloadGroup("PathResource")]
        [LocalizedCategory("File")]
        [LocalizedDisplayName("File")]
        public InArgument<IResource> PathResource { get; set; }

        protected internal bool CreateNew;

        protected DocumentActivity()
        {
        }

        protected void CloseDocument()
        {
            Document?.CloseDocument();
        }

        protected abstract Task<Task<object>> ExecuteAsync(AsyncCodeActivityContext context, Task initializeDocumentTask);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var documentPathArgument = FilePath.Get(context);
            var resourcePath = PathResource.Get(context);
            var initializeDocumentTask = Task.CompletedTask;
            ILocalResource localResource = null;
            // A non-null FilePath wins, and the resource is resolved only when no path text was
            // given. With neither set, the path passed to FileDocument is null.
            if (documentPathArgument == null)
            {
                localResource = resourcePath?.ToLocalResource();
                if (localResource != null)
                {
                    initializeDocumentTask = localResource.ResolveAsync() ?? Task.CompletedTask;
                }
            }

            initializeDocumentTask = initializeDocumentTask
                .ContinueWith(task =>
                {
                    // Rethrowing faults this continuation, so the subclass's continuation sees
                    // IsFaulted instead of getting a document.
                    if (task.IsFaulted)
                        throw task.Exception;

                    var path = documentPathArgument ?? localResource?.LocalPath;

                    Document = new FileDocument(path, CreateNew);
                });

            var executeTask = ExecuteAsync(context, initializeDocumentTask);

            // Passing state makes it the AsyncState of the returned task, as the Begin/End
            // asynchronous pattern expects.
            var tacs = new TaskCompletionSource<object>(state);
            executeTask.Unwrap().ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tacs.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled)
                    tacs.TrySetCanceled();
                else
                    tacs.TrySetResult(t.Result);

                // The callback runs only after the completion source has been set, so EndExecute
                // always receives a finished task.
                callback?.Invoke(tacs.Task);
            });
            return tacs.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // Closing comes first, so the document is released on success, fault and cancellation
            // alike.
            CloseDocument();
            var task = result as Task<object>;
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }

            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }
        }
    }
}
