/*
 * Adds two ActivityContext extensions that create a new RuntimeContract on each call, one from the
 * context alone and one also bound to a feature name.
 */
using UiPath.Shared.Contracts;

namespace System.Activities;

internal static class RuntimeContractExtensions
{
    internal static RuntimeContract RuntimeContract(this ActivityContext ctx)
    {
        return new RuntimeContract(ctx);
    }
    
    internal static RuntimeContract RuntimeContract(this ActivityContext ctx, string featureName)
    {
        return new RuntimeContract(ctx, featureName);
    }
}
