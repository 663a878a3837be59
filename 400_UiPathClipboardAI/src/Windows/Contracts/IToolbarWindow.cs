/*
 * Toolbar window extending IWindow with WPF load, activation, mouse and key events. It also has a
 * native handle, a settable WindowState, handle lists for its components and topmost components,
 * and notifications about extension windows and visibility.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using UiPath.Shared.Recorder.Design.Windows.Contracts;

namespace UiPath.ClipboardAI.Windows.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IToolbarWindow : IWindow
    {
        event RoutedEventHandler Loaded;
        event EventHandler Activated;
        event MouseEventHandler MouseEnter;
        event MouseEventHandler MouseLeave;
        event KeyEventHandler PreviewKeyUp;

        IntPtr WindowHandle { get; }

        WindowState WindowState { get; set; }
        IEnumerable<IntPtr> GetTopMostComponentsHandles();
        IEnumerable<IntPtr> GetComponentsHandles();

        void NotifyExtensionWindowShown();
        void NotifyExtensionWindowClosed();
        void NotifyEnsureVisibilityRequested();
    }
}
