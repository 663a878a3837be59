/*
 * Loading-form service that shows no form. Both overloads just run the action with an empty
 * progress callback and return its task, so progress reports are dropped. The title, cancellation
 * source and flags are ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.App.Desktop.NoOpImplementations
{
    public class NoOpLoadingFormService : Studio.Contracts.ILoadingFormService
    {
        public Task<TResult> ShowLoadingForm<TResult>(string title, Func<Studio.Contracts.ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool requiresProgressUpdates)
        {
            return executeAction(delegate { });
        }

        public Task<TResult> ShowLoadingForm<TResult>(string title, Func<Studio.Contracts.ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool isCancellableForm, bool isCancellable)
            => executeAction(delegate { });
    }
}
