/*
 * Adapts the "SettingsV1" designer contract to IAccessProvider so that resource URLs and access
 * tokens can be fetched at design time. Creation returns null when there is no retriever or
 * contract, or when the contract is not supported, so callers must handle a null provider. Every
 * member forwards to the contract's own access provider through TryInvoke.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.Shared.Contracts;

namespace UiPath.OCR.Activities.Design.Utils;

internal class DesignerContractAccessProvider : IAccessProvider
{
    private readonly DesignerContract _designerContract;

    private DesignerContractAccessProvider(DesignerContract designerContract)
    {
        _designerContract = designerContract;
    }

    internal static IAccessProvider CreateAccessProvider(Func<string, DesignerContract> contractRetriever)
    {
        // A null retriever yields a null contract through ?., and that in turn yields a null
        // provider rather than an exception.
        return CreateAccessProvider(contractRetriever?.Invoke("SettingsV1"));
    }

    private static IAccessProvider CreateAccessProvider(DesignerContract designerContract)
    {
        return  designerContract == null || !designerContract.IsSupported() 
            ? null 
            : new DesignerContractAccessProvider(designerContract);
    }

    public async Task<string> GetServiceUrlAsync(string scope)
    {
        return await _designerContract.TryInvoke(c => c.UnSafe().AccessProvider.GetResourceUrl(scope));
    }

    public async Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false)
    {
        return await _designerContract.TryInvoke(c => c.UnSafe().AccessProvider.GetAccessToken(scope, requestRefreshToken));
    }

    /// <summary>
    /// The cancellation token is not passed on, so this overload behaves exactly like
    /// GetResourceUrl(scope).
    /// </summary>
    public Task<string> GetResourceUrl(string scope, CancellationToken cancellationToken)
    {
        return _designerContract.TryInvoke(c => c.UnSafe().AccessProvider.GetResourceUrl(scope));
    }

    public Task<string> GetResourceUrl(string scope)
    {
        return _designerContract.TryInvoke(c => c.UnSafe().AccessProvider.GetResourceUrl(scope));
    }

    /// <summary>
    /// The cancellation token is dropped, and force is passed on as requestRefreshToken to the same
    /// contract call.
    /// </summary>
    public Task<string> GetAccessToken(string scope, bool force = false, CancellationToken cancellationToken = default)
    {
        return GetAccessTokenAsync(scope, force);
    }

    public Task<string> GetAccessToken(string scope, bool force = false)
    {
        return _designerContract.TryInvoke(c => c.UnSafe().AccessProvider.GetAccessToken(scope, force));
    }
}
