/*
 * Contract for types that raise an event when their busy status changes.
 */
using System;

namespace UiPath.MobileAutomation.Models
{
    public interface IBusyEvent
    {
        event EventHandler<BusyStatusEventArgs> BusyStatusUpdated;
    }
}
