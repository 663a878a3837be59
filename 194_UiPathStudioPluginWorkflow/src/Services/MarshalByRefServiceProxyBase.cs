using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services;

/// <summary>
/// A proxy in the primary domain for a service that lives in the workflow (child) domain. It
/// connects to the inner service when the child domain is created (at once if it already is) and
/// drops it when the child domain unloads; derived proxies hook in after connecting and before
/// disconnecting.
/// </summary>
public abstract class MarshalByRefServiceProxyBase<TService> : MarshalByRefProxyBase
    where TService : class
{
    protected MarshalByRefServiceProxyBase(IAppDomainController appDomainController)
        : base(appDomainController)
    {
        _appDomainController.ChildAppDomainCreated += OnChildAppDomainCreated;
        _appDomainController.ChildAppDomainUnloading += OnChildAppDomainUnloading;
        if (_appDomainController.IsChildAppDomainCreated)
        {
            ConnectToInnerService();
        }
    }

    /// <summary>The service in the child domain; null while no child domain is loaded.</summary>
    protected TService InnerService { get; private set; }

    protected bool IsConnected => InnerService != null;

    protected virtual void OnAfterConnectToInnerService()
    {
    }

    protected virtual void OnBeforeDisconnectFromInnerService()
    {
    }

    protected override void OnDisposing()
    {
        _appDomainController.ChildAppDomainCreated -= OnChildAppDomainCreated;
        _appDomainController.ChildAppDomainUnloading -= OnChildAppDomainUnloading;
        DisconnectFromInnerService();
        base.OnDisposing();
    }

    private void OnChildAppDomainCreated(object sender, EventArgs e) => ConnectToInnerService();

    private void OnChildAppDomainUnloading(object sender, EventArgs e) => DisconnectFromInnerService();

    private void ConnectToInnerService()
    {
        InnerService = _appDomainController.GetService<TService>();
        if (InnerService != null)
        {
            OnAfterConnectToInnerService();
        }
    }

    private void DisconnectFromInnerService()
    {
        if (InnerService == null)
        {
            return;
        }
        OnBeforeDisconnectFromInnerService();
        InnerService = null;
    }
}
