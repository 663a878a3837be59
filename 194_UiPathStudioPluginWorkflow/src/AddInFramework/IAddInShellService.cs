/*
 * Host-side contracts for add-ins. The endpoint relays modal entry and exit, mouse-down previews
 * and tab-out for a window handle, and each call answers asynchronously with a bool. The
 * disposable service turns a marshal token into a contract host and closes that host.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.AddInFramework
{
    public interface IAddInShellEndpoint
    {
        Task<bool> EnterModal();

        Task<bool> LeaveModal();

        Task<bool> NotifyHost_PreviewMouseDownEvent(IntPtr hwnd);

        Task<bool> TabOut(IntPtr hwnd, TraversalRequest request);
    }

    public interface IAddInShellService : IDisposable
    {
        void Close(IUIElementAddInContractHost host);

        IUIElementAddInContractHost Unmarshal(UiElementMarshalToken marshalResult);
    }
}
