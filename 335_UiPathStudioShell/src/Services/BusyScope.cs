/*
 * Carries one busy status message and the cancellation token it watches, and reports changes to
 * its subscribers: assigning a status that differs from the current one raises StatusUpdated, and
 * Dispose blanks the status, announces the empty text, then raises Disposed.
 */
using System;
using System.Threading;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Services
{
    public sealed class BusyScope : IBusyScope
    {
        private string _status;

        public event EventHandler Disposed;

        public event EventHandler<string> StatusUpdated;

        public BusyScope(string status, CancellationToken observedCancellationToken = default(CancellationToken))
        {
            _status = status;
            ObservedCancellationToken = observedCancellationToken;
        }

        public CancellationToken ObservedCancellationToken { get; }

        public string Status
        {
            get => _status;

            set
            {
                // Equal strings, including two nulls, raise nothing.
                if (_status == value)
                {
                    return;
                }

                _status = value;

                StatusUpdated?.Invoke(this, value);
            }
        }

        public void Dispose()
        {
            _status = string.Empty;
            StatusUpdated?.Invoke(this, _status);
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
