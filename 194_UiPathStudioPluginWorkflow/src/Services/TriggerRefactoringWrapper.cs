/*
 * Reports whether two versions of the platform trigger refactoring service can be resolved from
 * the default service resolver, and resolves them on request. Each support check runs lazily and
 * only once, and any exception during that check counts as unsupported. The NoInlining helpers
 * keep the resolver calls in their own methods, so a failure to load the involved types is raised
 * inside the calling try block.
 */
using System.Runtime.CompilerServices;
using UiPath.Platform;
using UiPath.Platform.Triggers;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services;

internal sealed class TriggerRefactoringWrapper : ITriggerRefactoringWrapper
{
    private readonly Lazy<bool> _isSupportedInternalV1 = new(() =>
    {
        try { return IsSupportedInternalUnsafe(); }
        catch { return false; }
    });

    private readonly Lazy<bool> _isSupportedInternalV2 = new(() =>
    {
        try { return IsSupportedV2InternalUnsafe(); }
        catch { return false; }
    });

    public bool IsSupported() => _isSupportedInternalV1.Value;
    public bool IsSupportedV2() => _isSupportedInternalV2.Value;
    public ITriggerRefactoring GetRefactoring() => ServiceResolver.Default.Resolve<ITriggerRefactoring>();
    public ITriggerRefactoring2 GetRefactoring2() => ServiceResolver.Default.Resolve<ITriggerRefactoring2>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsSupportedInternalUnsafe()
    {
        return ServiceResolver.Default.Resolve<ITriggerRefactoring>() is not null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsSupportedV2InternalUnsafe()
    {
        return ServiceResolver.Default.Resolve<ITriggerRefactoring2>() is not null;
    }
}
