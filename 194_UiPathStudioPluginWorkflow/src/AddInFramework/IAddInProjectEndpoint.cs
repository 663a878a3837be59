/*
 * IPC contract, extending the handshake, that drives an add-in window by its handle: closing it,
 * reporting that it loaded, giving it focus, showing or hiding it, tab traversal into and out of
 * it, and attaching a host handle. Each call answers with a bool.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.AddInFramework
{
    public interface IAddInProjectEndpoint : IIpcHandshake
    {
        Task<bool> CloseAddIn(IntPtr addInHwnd);

        Task<bool> OnLoaded(IntPtr addInHwnd);

        Task<bool> SetKeyboardFocus(IntPtr addInHwnd);

        Task<bool> SetVisible(IntPtr addInHwnd, bool isVisible);

        Task<bool> TabInto(IntPtr hwnd, System.Windows.Input.TraversalRequest request);

        Task<bool> TabOut(IntPtr hwnd, System.Windows.Input.TraversalRequest request);

        Task<bool> SetHostHandle(IntPtr addInHwnd, IntPtr hostHwnd);
    }
}
