/*
 * Passes data manager window calls through to the connected inner service. While no inner service
 * is connected, the window is null and raising does nothing. WorkindowClosed subscriptions are
 * discarded. Instead, the inner service is told to raise its own close notification, either on
 * request or just before the proxy disconnects.
 */
using System;
using System.Windows;
using UiPath.Studio;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Proxies
{
    internal class DataManagerWindowServiceProxy : MarshalByRefServiceProxyBase<IDataManagerWindowService>, IDataManagerWindowService
    {
        public DataManagerWindowServiceProxy(IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public IUIElementAddInContract GetDataManagerWindow() => InnerService?.GetDataManagerWindow();

        public event EventHandler WindowClosed
        {
            // Handlers are dropped rather than stored, so a subscription on this proxy never
            // receives the event.
            add { }
            remove { }
        }

        public void RaiseWindowClosed() => InnerService?.RaiseWindowClosed();
        
        protected override void OnBeforeDisconnectFromInnerService() => InnerService?.RaiseWindowClosed();
    }
}
