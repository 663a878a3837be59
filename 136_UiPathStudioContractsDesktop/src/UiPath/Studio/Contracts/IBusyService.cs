using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Shows the studio as busy while work runs.
    /// </summary>
    public interface IBusyService
    {
        /// <summary>
        /// Shows the busy indication with the message until the returned scope is disposed.
        /// </summary>
        IDisposable Begin(string message = null);

        /// <summary>True while a busy scope lasts.</summary>
        bool IsBusy { get; }
    }

    public static class BusyServiceExtensions
    {
        /// <summary>
        /// Shows the busy indication for work that the token source can cancel; the indication itself
        /// offers no cancel button, so the work is cancelled only by its own code.
        /// </summary>
        public static IDisposable Begin(this IBusyService busyService, string message, System.Threading.CancellationTokenSource cancellationTokenSource)
            => busyService.Begin(message);

        /// <summary>True while the project is busy (a busy scope lasts).</summary>
        public static bool IsProjectBusy(this IBusyService busyService) => busyService.IsBusy;
    }
}
