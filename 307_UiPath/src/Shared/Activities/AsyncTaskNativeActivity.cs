using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// A native activity whose work is a task: ExecuteAsync returns the callback that runs on the
    /// workflow thread when the work has ended, so the activity can still schedule children there.
    /// </summary>
    public abstract class AsyncTaskNativeActivity : NativeActivity
    {
        private readonly AsyncTaskNativeImplementation _impl = new AsyncTaskNativeImplementation();

        protected override bool CanInduceIdle => true;

        protected abstract Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken);

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            _impl.CacheMetadata(metadata);
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context) => _impl.Execute(context, ExecuteAsync, BookmarkResumptionCallback);

        protected virtual void BookmarkResumptionCallback(NativeActivityContext context, Bookmark bookmark, object value) =>
            _impl.BookmarkResumptionCallback(context, value);

        protected override void Cancel(NativeActivityContext context)
        {
            _impl.Cancel(context);
            base.Cancel(context);
        }
    }

    /// <summary>
    /// The same, for an activity with a result.
    /// </summary>
    public abstract class AsyncTaskNativeActivity<T> : NativeActivity<T>
    {
        private readonly AsyncTaskNativeImplementation _impl = new AsyncTaskNativeImplementation();

        protected override bool CanInduceIdle => true;

        protected abstract Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken);

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            _impl.CacheMetadata(metadata);
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context) => _impl.Execute(context, ExecuteAsync, BookmarkResumptionCallback);

        protected virtual void BookmarkResumptionCallback(NativeActivityContext context, Bookmark bookmark, object value) =>
            _impl.BookmarkResumptionCallback(context, value);

        protected override void Cancel(NativeActivityContext context)
        {
            _impl.Cancel(context);
            base.Cancel(context);
        }
    }
}
