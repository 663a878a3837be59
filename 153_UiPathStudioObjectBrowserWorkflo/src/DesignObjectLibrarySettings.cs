/*
 * Carries a settable cache file location for the object library settings interface, with no logic
 * of its own.
 */
using UiPath.Platform.ObjectLibrary.FileSystem.Index;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services;

internal class DesignObjectLibrarySettings : IDesignObjectLibrarySettings
{
    public string CacheFileLocation { get; set; }
}
