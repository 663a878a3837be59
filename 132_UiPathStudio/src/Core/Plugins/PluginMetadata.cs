using System;
using UiPath.Shared;

namespace UiPath.Studio.Core.Plugins;

/// <summary>A plug-in as the scanner found it: its key (the assembly's name), file, category and framework.</summary>
public class PluginMetadata
{
    public string Key { get; set; }

    public string FileName { get; set; }

    public string Category { get; set; }

    public TargetFramework? TargetFramework { get; set; }

    /// <summary>What a settings page shows of the plug-in; null for a plug-in that shows nothing.</summary>
    public PluginUiMetadata UiMetadata { get; set; }
}

/// <summary>The plug-in's name and description, and the pack URI of its icons for a size (null when it has none).</summary>
public class PluginUiMetadata
{
    public string DisplayName { get; set; }

    public string Description { get; set; }

    public Func<int, string> GetIconDictionaryPackUri { get; set; }
}

/// <summary>One plug-in found by <see cref="PluginScanner"/>.</summary>
public class PluginScanResult
{
    public PluginScanResult(PluginMetadata metadata)
    {
        Metadata = metadata;
    }

    public PluginMetadata Metadata { get; }
}
