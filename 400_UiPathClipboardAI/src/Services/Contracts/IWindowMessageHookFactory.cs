/*
 * Attaches an HwndSourceHook callback to a window handle and returns an IDisposable for the hook.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interop;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowMessageHookFactory
    {
        IDisposable CreateHook(IntPtr hWnd, HwndSourceHook callback);
    }
}
