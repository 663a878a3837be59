/*
 * Probes the UiPath platform for the dynamic activities feature and resolves services from its
 * activity services container. The Unsafe methods touch platform types directly and are marked
 * NoInlining, so a load failure happens when that method is compiled and lands inside a wrapper's
 * try block. The wrappers turn any such exception into false.
 */
using System.Runtime.CompilerServices;
using UiPath.Platform;
using UiPath.Platform.Autopilot;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal class PlatformHelper
{
    public static bool HasDynamicActivitiesApi()
    {
        try
        {
            return HasDynamicActivitiesApiUnsafe();
        }
        catch
        {
            return false;
        }
    }
    
    /// <summary>
    /// True only when resolution neither throws nor returns null.
    /// </summary>
    public static bool DynamicActivitiesServiceCouldBeResolved(string key)
    {
        try
        {
            return ResolveDynamicActivitiesServiceUnsafe(key) != null;
        }
        catch
        {
            return false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IDynamicActivitiesService ResolveDynamicActivitiesServiceUnsafe(string key)
    {
        // Null when no services container is registered or it has no service for the key.
        return ServiceResolver.Default.Resolve<IActivityServivcesContainer>()?.Resolve<IDynamicActivitiesService>(key);
    }

    /// <summary>
    /// The activity package's service that closes the generic activity type named by the key;
    /// null when no services container is registered.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IAutopilotActivityTypeResolver ResolveActivityTypeResolverUnsafe(string key)
    {
        return ServiceResolver.Default.Resolve<IActivityServivcesContainer>()?.Resolve<IAutopilotActivityTypeResolver>(key);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool HasDynamicActivitiesApiUnsafe()
    {
        // The feature is looked up by its string name.
        return PlatformInformation.HasFeature("DynamicActivitiesService");
    }
}
