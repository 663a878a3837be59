using System.Collections.Generic;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Finds plugin assembly files; PluginBootstrap asks every registered locator.
    /// </summary>
    public interface IPluginsLocator
    {
        IEnumerable<string> GetPluginFiles();
    }
}
