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
}
