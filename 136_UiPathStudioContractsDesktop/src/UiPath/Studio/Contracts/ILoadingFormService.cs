using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Tells a loading form how far the work has come.
    /// </summary>
    public delegate void ProgressChangedDelegate(int percentage, string message);

    /// <summary>
    /// Shows a loading form while a piece of work runs.
    /// </summary>
    public interface ILoadingFormService
    {
        Task<TResult> ShowLoadingForm<TResult>(string title, Func<ProgressChangedDelegate, Task<TResult>> executeAction, CancellationTokenSource cancellationTokenSource, bool requiresProgressUpdates);
    }
}
