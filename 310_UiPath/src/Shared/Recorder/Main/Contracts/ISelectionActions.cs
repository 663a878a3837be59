using System;

namespace UiPath.Shared.Recorder.Main.Contracts
{
    /// <summary>
    /// What a helper window can do to a running selection: end it keeping the result, cancel it, or hide
    /// it for a while.
    /// </summary>
    internal interface ISelectionActions
    {
        void Stop();

        void Cancel();

        void Hide(TimeSpan duration);
    }
}
