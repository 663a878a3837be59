/*
 * Creates one VersionInfo on first access, reading the version string from this assembly. Under a
 * race, LazyInitializer may run the constructor more than once, but only one instance is kept.
 */
using System.Reflection;

namespace UiPath.ResourceBuilder.Config;

public sealed class VersionInfo
{
    private static VersionInfo _instance;

    private VersionInfo()
    {
        var assembly = typeof(VersionInfo).Assembly;
        ApplicationVersion = assembly.GetVersionWithPrereleaseTag();
    }

    public static VersionInfo Instance
    {
        get => LazyInitializer.EnsureInitialized(ref _instance, () => new VersionInfo());
    }
    
    public string ApplicationVersion { get; set; }
    
}
