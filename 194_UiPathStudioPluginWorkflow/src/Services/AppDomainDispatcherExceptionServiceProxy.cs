/*
 * Relays dispatcher unhandled-exception notifications from the inner service to local subscribers,
 * re-raising them with this proxy as sender. The relay handler is attached right after the base
 * class connects the inner service and detached right before it disconnects, so the subscription
 * lasts exactly as long as the connection.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.MVVM;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    #region AppdomainWpfUnhandledExceptionProxy
    internal class AppDomainDispatcherExceptionServiceProxy : MarshalByRefServiceProxyBase<IAppDomainExceptionService>, IAppDomainExceptionService
    {
        public event System.EventHandler<AppdomainDispatcherUnhandledExceptionEventArgs> DispatcherUnhandledException;

        public AppDomainDispatcherExceptionServiceProxy(IAppDomainController appDomainController)
            : base(appDomainController)
        {
        }

        protected override void OnAfterConnectToInnerService()
        {
            // Subscribing on the next line dereferences InnerService, so it is checked first.
            Argument.IsNotNull("InnerService", InnerService);

            InnerService.DispatcherUnhandledException += OnAppdomainDispatcherUnhandledException;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            // The unsubscribe is skipped when there is no inner service to detach from.
            if (InnerService != null)
            {
                InnerService.DispatcherUnhandledException -= OnAppdomainDispatcherUnhandledException;
            }
        }

        private void OnAppdomainDispatcherUnhandledException(
            object sender,
            AppdomainDispatcherUnhandledExceptionEventArgs e)
        {
            DispatcherUnhandledException?.Invoke(this, e);
        }
    }
    #endregion
}
