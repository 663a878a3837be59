using System;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    /// <summary>
    /// A window's view model that asks before the window closes: CancelCommand gets the dialog
    /// context whose answers it runs, and OnCancelConfirmed closes the window.
    /// </summary>
    internal interface ICancelConfirmation
    {
        event EventHandler OnCancelConfirmed;

        RelayCommand CancelCommand { get; }
    }
}
