/*
 * Event arguments carrying one immutable flag telling handlers whether an operation succeeded.
 */
using System;

namespace UiPath.Studio.Plugin.TMH.ViewModels
{
    public class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs( bool isSuccessful )
        {
            IsSuccessful = isSuccessful;
        }

        public bool IsSuccessful { get; }
    }
}
