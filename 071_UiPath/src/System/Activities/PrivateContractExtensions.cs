/*
 * Adds an ActivityContext extension that wraps the context and a feature name in a new
 * PrivateRuntimeContract on each call.
 */
using UiPath.Shared.Contracts;
using UiPath.Shared.Contracts.Private;

namespace System.Activities;

internal static class PrivateContractExtensions
{
    internal static PrivateRuntimeContract PrivateContract(this ActivityContext ctx, string featureName)
    {
        return new PrivateRuntimeContract(ctx, featureName);
    }
}
