using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Tells a loading form how far the work has come.
    /// </summary>
    public delegate void ProgressChangedDelegate(double percentage, string message);

    /// <summary>
    /// Shows a loading form while a piece of work runs.
    /// </summary>
    public interface ILoadingFormService
    {
        Task<TResult> ShowLoadingForm<TResult>(string title, Func<ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool requiresProgressUpdates);

        /// <summary>
        /// The form shows a cancel button when isCancellableForm; pressing it cancels the source only when isCancellable.
        /// </summary>
        Task<TResult> ShowLoadingForm<TResult>(string title, Func<ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool isCancellableForm, bool isCancellable);
    }
}

namespace UiPath.Studio.Contracts
{
    public static class LoadingFormServiceExtensions
    {
        /// <summary>The loading form with a cancel button when <paramref name="cancellable"/> (the form's name for it).</summary>
        public static Task<TResult> ShowLoadingForm<TResult>(this ILoadingFormService loadingFormService, string title,
            Func<ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool cancellable, bool isCancellable)
        {
            return loadingFormService.ShowLoadingForm(title, executeAction, cancellationTokenSource, isCancellableForm: cancellable, isCancellable: isCancellable);
        }
    }
}
