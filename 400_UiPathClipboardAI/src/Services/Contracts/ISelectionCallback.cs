/*
 * Selection callback that exposes the toolbar window, a notification that selection started, and a
 * CancelRequested event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Windows.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISelectionCallback
    {
        event EventHandler CancelRequested;

        IToolbarWindow Window { get; }

        void NotifySelectionStarted();
    }
}
