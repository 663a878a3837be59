using System;

namespace UiPath.MobileAutomation.Models
{
    public class BusyStatusEventArgs : EventArgs
    {
        public BusyStatusEventArgs(bool isBusy)
        {
            IsBusy = isBusy;
        }

        public bool IsBusy { get; }
    }
}
