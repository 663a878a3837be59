using System.Reflection;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Takes in a loaded plugin assembly; the host that loads this module registers it.
    /// </summary>
    public interface IPluginRegister
    {
        void Register(Assembly pluginAssembly);
    }
}
