using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Plugin.Workflow.AddInFramework;

namespace UiPath.Studio.Plugin.Workflow.ToolWindows
{
    /// <summary>
    /// The shell's side of a UI element that the plug-in hands out as an add-in contract. The element
    /// lives in this process, so the host's view shows it directly; the contract is told when the view
    /// loads and is disposed with the host.
    /// </summary>
    internal sealed class UIElementAddInContractHost : IUIElementAddInContractHost, IDisposable
    {
        private IUIElementAddInContract _contract;

        /// <param name="contract">The hosted element's contract.</param>
        /// <param name="owner">The tool window that shows the view; the host keeps no state of it.</param>
        public UIElementAddInContractHost(IUIElementAddInContract contract, object owner)
        {
            _contract = contract;
            var view = new ContentControl
            {
                Focusable = false,
                Content = (contract as UIElementAddInContract)?.Element,
            };
            view.Loaded += (sender, args) => _contract?.OnLoaded();
            View = view;
        }

        public FrameworkElement View { get; }

        public void Close() => Dispose();

        /// <summary>Takes the element out of the view and disposes the contract; a second call does nothing.</summary>
        public void Dispose()
        {
            ((ContentControl)View).Content = null;
            _contract?.Dispose();
            _contract = null;
        }
    }
}
