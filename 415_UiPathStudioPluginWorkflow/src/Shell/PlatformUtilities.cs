/*
 * Redirects a target framework value, turning Portable into Windows and returning every other
 * value unchanged.
 */
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shell;

internal static class PlatformUtilities
{
    public static TargetFramework RedirectTargetFramework(TargetFramework targetFramework)
    {
        if (targetFramework == TargetFramework.Portable)
        {
            targetFramework = TargetFramework.Windows;
        }

        return targetFramework;
    }
}
