using System;
using System.Activities;
using System.Activities.Hosting;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// Runs a native activity's task-based work: Execute creates a bookmark and starts the work
    /// (the instance may not persist meanwhile); when the work ends, the bookmark is resumed with
    /// its callback (or its exception), and BookmarkResumptionCallback runs that callback on the
    /// workflow thread. Cancelling the activity cancels the work's token and drops the bookmark.
    /// </summary>
    public class AsyncTaskNativeImplementation
    {
        private readonly Variable<NoPersistHandle> _noPersistHandle = new Variable<NoPersistHandle>();
        private readonly Variable<Bookmark> _bookmark = new Variable<Bookmark>();
        private readonly Variable<CancellationTokenSource> _cancellation = new Variable<CancellationTokenSource>();

        public void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddImplementationVariable(_noPersistHandle);
            metadata.AddImplementationVariable(_bookmark);
            metadata.AddImplementationVariable(_cancellation);
            metadata.AddDefaultExtensionProvider(() => new BookmarkResumer());
        }

        public void Execute(NativeActivityContext context,
            Func<NativeActivityContext, CancellationToken, Task<Action<NativeActivityContext>>> execute,
            BookmarkCallback callback)
        {
            var noPersistHandle = _noPersistHandle.Get(context) ?? new NoPersistHandle();
            _noPersistHandle.Set(context, noPersistHandle);
            noPersistHandle.Enter(context);

            var bookmark = context.CreateBookmark(callback);
            _bookmark.Set(context, bookmark);
            var cancellation = new CancellationTokenSource();
            _cancellation.Set(context, cancellation);
            var helper = context.GetExtension<BookmarkResumer>();

            Task<Action<NativeActivityContext>> work;
            try
            {
                work = execute(context, cancellation.Token);
            }
            catch (Exception e)
            {
                work = Task.FromException<Action<NativeActivityContext>>(e);
            }

            work.ContinueWith(t =>
            {
                object value;
                if (t.IsFaulted) value = t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception;
                else if (t.IsCanceled) value = new OperationCanceledException();
                else value = t.Result;
                helper.ResumeBookmark(bookmark, value);
            }, TaskScheduler.Default);
        }

        public void BookmarkResumptionCallback(NativeActivityContext context, object value)
        {
            Leave(context);

            if (value is Exception exception)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            (value as Action<NativeActivityContext>)?.Invoke(context);
        }

        public void Cancel(NativeActivityContext context)
        {
            try
            {
                _cancellation.Get(context)?.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // The work has already ended.
            }

            var bookmark = _bookmark.Get(context);
            if (bookmark != null)
            {
                context.RemoveBookmark(bookmark);
            }
            Leave(context);
        }

        private void Leave(NativeActivityContext context)
        {
            _bookmark.Set(context, null);
            _cancellation.Get(context)?.Dispose();
            _cancellation.Set(context, null);
            var noPersistHandle = _noPersistHandle.Get(context);
            if (noPersistHandle != null)
            {
                noPersistHandle.Exit(context);
                _noPersistHandle.Set(context, null);
            }
        }

        /// <summary>
        /// Resumes a bookmark of the running workflow instance from any thread.
        /// </summary>
        private sealed class BookmarkResumer : IWorkflowInstanceExtension
        {
            private WorkflowInstanceProxy _instance;

            public IEnumerable<object> GetAdditionalExtensions() => null;

            public void SetInstance(WorkflowInstanceProxy instance) => _instance = instance;

            public void ResumeBookmark(Bookmark bookmark, object value) =>
                _instance.BeginResumeBookmark(bookmark, value, result => _instance.EndResumeBookmark(result), null);
        }
    }
}
