/*
 * Shell-side proxy for the inter-domain analytics context provider. Once connected to the inner
 * service, it hands itself to that service when the service is duplex, so the other domain can
 * call back into it. Its two calls delegate to an analytics context provider that is created on
 * first use.
 */
using System;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Analytics
{
    public class ShellDomainContextProvider : MarshalByRefServiceProxyBase<IInterDomainContextProvider>,
        IInterDomainContextProvider
    {
        private readonly Lazy<IAnalyticsContextProvider> _lazyAnalyticsContextProvider;

        public ShellDomainContextProvider(IAppDomainController appDomainController, Func<IAnalyticsContextProvider> lazyAnalyticsContextProvider) : base(appDomainController)
        {
            // Lazy defers the factory call until the first request. The default Lazy mode is
            // thread-safe, so the factory runs at most once.
            _lazyAnalyticsContextProvider = new Lazy<IAnalyticsContextProvider>(lazyAnalyticsContextProvider);
        }

        protected override void OnAfterConnectToInnerService()
        {
            // When the inner service isn't an IDuplexService, the `as` cast yields null and no
            // connection is made, so no callbacks reach this object.
            base.OnAfterConnectToInnerService();
            (this.InnerService as IDuplexService<IInterDomainContextProvider>)?.Connect(this);
        }

        public AnalyticsContext GetAnalyticsContext()
        {
            return _lazyAnalyticsContextProvider.Value.GetAnalyticsContext();
        }

        public void SetCurrentProjectName(string projectName)
        {
            _lazyAnalyticsContextProvider.Value.SetCurrentProjectName(projectName);
        }
    }
}
