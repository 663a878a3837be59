/*
 * Creates the data manager control lazily with a view model from the factory, hands it out in a
 * new add-in contract on each call, and lets callers raise WindowClosed.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.DataManager;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class DataManagerWindowService : MarshalByRefServiceBase, IDataManagerWindowService
    {
        private readonly Func<IDataManagerWindowService, DataManagerViewModel> _dataManagerFactory;
        /// <summary>
        /// Built once on the first request; the factory runs only then, with this service as its
        /// argument.
        /// </summary>
        private DataManagerControl _dataManagerControl;

        public DataManagerWindowService(Func<IDataManagerWindowService, DataManagerViewModel> dataManagerFactory)
        {
            _dataManagerFactory = dataManagerFactory;
        }

        public IUIElementAddInContract GetDataManagerWindow()
        {
            if (_dataManagerControl == null)
            {
                _dataManagerControl = new DataManagerControl();
                _dataManagerControl.DataContext = _dataManagerFactory(this);
            }
            // Every call wraps the same control in a new contract object.
            return new UIElementAddInContract(_dataManagerControl);
        }

        public event EventHandler WindowClosed;

        /// <summary>
        /// Lets callers signal that the window was closed; listeners get this service as sender.
        /// </summary>
        public void RaiseWindowClosed()
        {
            WindowClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
