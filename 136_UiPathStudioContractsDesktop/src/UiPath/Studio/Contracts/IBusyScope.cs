using System;
using System.Threading;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// One busy period of the studio: its status text can change while it lasts, and disposing it
    /// ends it.
    /// </summary>
    public interface IBusyScope : IDisposable
    {
        event EventHandler Disposed;

        event EventHandler<string> StatusUpdated;

        CancellationToken ObservedCancellationToken { get; }

        string Status { get; set; }
    }
}
