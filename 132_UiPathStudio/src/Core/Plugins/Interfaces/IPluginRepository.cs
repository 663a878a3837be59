using System.Collections.Generic;

namespace UiPath.Studio.Core.Plugins.Interfaces;

/// <summary>The plug-ins found, and which of them the user turned on; <see cref="Save"/> keeps the choices.</summary>
public interface IPluginRepository
{
    IReadOnlyList<PluginMetadata> GetAvailablePlugins();

    void SetAvailablePlugins(IReadOnlyList<PluginMetadata> plugins);

    bool IsPluginActive(string pluginKey);

    void SetPluginActive(string pluginKey, bool isActive);

    /// <summary>False when the choices could not be saved.</summary>
    bool Save();
}
