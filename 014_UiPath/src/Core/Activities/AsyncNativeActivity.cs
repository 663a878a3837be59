using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs BeginExecute/EndExecute asynchronously behind a bookmark, with persistence blocked
    /// until completion so that no in-flight state is persisted.
    /// </summary>
    public abstract class AsyncNativeActivity : NativeActivity
    {
        /// <summary>
        /// When true, a failure of the activity is dropped instead of faulting the workflow.
        /// </summary>
        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        protected override bool CanInduceIdle { get { return true; } }
        protected Variable<CancellationTokenSource> CancellationToken { get; set; }

        private Variable<NoPersistHandle> _noPersistHandle;
        private Variable<Bookmark> _bookmark;

        protected override void Execute(NativeActivityContext context)
        {
            var noPersistHandle = _noPersistHandle.Get(context);
            noPersistHandle.Enter(context);

            var bookmark = context.CreateBookmark(BookmarkResumptionCallback);
            _bookmark.Set(context, bookmark);

            var helper = context.GetExtension<BookmarkResumptionHelper>();
            Action<IAsyncResult> callback = result => helper.ResumeBookmark(bookmark, result);
            // The bookmark is resumed from the callback only when completion is asynchronous;
            // a synchronous completion is ended inline below.
            var asyncResult = BeginExecute(context, AsyncCompletionCallback, callback);

            if (asyncResult.CompletedSynchronously)
            {
                noPersistHandle.Exit(context);
                context.RemoveBookmark(bookmark);
                EndExecute(context, asyncResult);
            }
        }

        protected abstract IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state);

        protected abstract void EndExecute(NativeActivityContext context, IAsyncResult result);

        private void AsyncCompletionCallback(IAsyncResult asyncResult)
        {
            if (!asyncResult.CompletedSynchronously)
            {
                (asyncResult.AsyncState as Action<IAsyncResult>)(asyncResult);
            }
        }

        private void BookmarkResumptionCallback(NativeActivityContext context, Bookmark bookmark, object value)
        {
            _noPersistHandle.Get(context).Exit(context);
            EndExecute(context, value as IAsyncResult);
            context.RemoveBookmark(bookmark);
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            CacheOwnMetadata(metadata);
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// The variables and extension of the asynchronous run alone, for an activity that
        /// registers its own arguments instead of having them found by reflection.
        /// </summary>
        protected virtual void CacheOwnMetadata(NativeActivityMetadata metadata)
        {
            _noPersistHandle = new Variable<NoPersistHandle>();
            _bookmark = new Variable<Bookmark>();
            CancellationToken = new Variable<CancellationTokenSource>();

            metadata.AddImplementationVariable(_noPersistHandle);
            metadata.AddImplementationVariable(_bookmark);
            metadata.AddImplementationVariable(CancellationToken);

            metadata.RequireExtension<BookmarkResumptionHelper>();
            metadata.AddDefaultExtensionProvider(() => new BookmarkResumptionHelper());
        }

        protected override void Cancel(NativeActivityContext context)
        {
            CancellationToken.Get(context)?.Cancel();
            context.MarkCanceled();
            context.CancelChildren();
        }
    }

    /// <summary>
    /// An asynchronous native activity with a result.
    /// </summary>
    public abstract class AsyncNativeActivity<T> : AsyncNativeActivity
    {
        [Category("Output")]
        public OutArgument<T> Result { get; set; }

        /// <summary>
        /// The result is an argument of this base class, so it is registered with its own metadata.
        /// </summary>
        protected override void CacheOwnMetadata(NativeActivityMetadata metadata)
        {
            base.CacheOwnMetadata(metadata);
            var resultArgument = new RuntimeArgument("Result", typeof(T), ArgumentDirection.Out);
            metadata.Bind(Result, resultArgument);
            metadata.AddArgument(resultArgument);
        }
    }
}
