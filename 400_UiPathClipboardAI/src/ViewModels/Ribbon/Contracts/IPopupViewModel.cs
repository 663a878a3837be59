/*
 * Popup view model with a settable IsOpen, Opened and Closed events, and an async deactivation
 * notification.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Shared.Activities.Design.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IPopupViewModel : IBaseViewModel
    {
        event EventHandler Opened;
        
        event EventHandler Closed;

        bool IsOpen { get; set; }

        Task NotifyDeactivateAsync();
    }
}
