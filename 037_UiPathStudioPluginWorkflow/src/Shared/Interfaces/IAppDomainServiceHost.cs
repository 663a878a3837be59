/*
 * Disposable service host inside an app domain: it is set up from arguments, notified when the
 * cross-domain connection exists, and tries to set a culture.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    public interface IAppDomainServiceHost : IServiceHost, IDisposable
    {
        void OnCrossDomainConnectionEstablished();

        void Setup(AppDomainServiceHostArgs args);

        void TrySetCulture(string cultureName);
    }
}
