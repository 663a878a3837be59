using System;
using UiPath.Shared;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.Plugins;
namespace UiPath.Studio.Core.Plugins;

/// <summary>
/// Decides per target framework, and per plug-in category, whether a plugin loads for the active profile.
/// </summary>
public sealed class PluginFilter(IProfile profile)
{
    private readonly IProfile _profile = profile ?? throw new ArgumentNullException(nameof(profile));
    public bool ShouldLoadTargetFramework(TargetFramework? targetFramework)
    {
        // Console profiles skip only .NET plugins, the others skip only .NET Core ones; a null
        // framework always loads.
        if (ProfileKeys.IsConsole(_profile))
        {
            return targetFramework is not TargetFramework.NET;
        }
        return targetFramework is not TargetFramework.NETCore;
    }

    /// <summary>A category of plug-ins loads unless the profile's flag Disable{category} is set.</summary>
    public bool ShouldLoad(string pluginCategory) => !_profile.GetFlag("Disable" + pluginCategory);
}
