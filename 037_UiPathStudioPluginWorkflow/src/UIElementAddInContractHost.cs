using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Shows an add-in's UI element in a studio tool window: View is the element that the contract hosts
    /// (an empty view for a contract that holds none here); the contract hears of the view's load, and
    /// disposing the host disposes the contract.
    /// </summary>
    public sealed class UIElementAddInContractHost : IDisposable
    {
        private IUIElementAddInContract _contract;

        public UIElementAddInContractHost(IUIElementAddInContract contract, IToolWindow owner)
        {
            _contract = contract;
            Owner = owner;
            var element = (contract as UIElementAddInContract)?.Element;
            View = element as FrameworkElement ?? new ContentControl { Content = element };
            View.Loaded += OnViewLoaded;
        }

        /// <summary>The tool window that shows the view.</summary>
        public IToolWindow Owner { get; }

        public FrameworkElement View { get; }

        public void Dispose()
        {
            View.Loaded -= OnViewLoaded;
            _contract?.Dispose();
            _contract = null;
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e) => _contract?.OnLoaded();
    }
}
