using System;
using System.Linq;
using System.Reflection;
using UiPath.Orchestrator.Core.SecureStores;
using UiPath.Orchestrator.Extensibility.SecureStores;
using UiPath.Orchestrator.PluginBootstrap;

namespace UiPath.Orchestrator
{
    /// <summary>
    /// Registers with the secure store manager each secure store that a loaded plug-in assembly
    /// holds (its public, concrete store types, created by their parameterless constructors).
    /// </summary>
    public class SecureStorePluginRegister : IPluginRegister
    {
        private readonly ISecureStoreManager _secureStoreManager;

        public SecureStorePluginRegister(ISecureStoreManager secureStoreManager)
        {
            _secureStoreManager = secureStoreManager;
        }

        public void Register(Assembly pluginAssembly)
        {
            foreach (var type in pluginAssembly.GetExportedTypes().Where(t => typeof(ISecureStore).IsAssignableFrom(t) && !t.IsAbstract))
            {
                _secureStoreManager.RegisterSecureStore((ISecureStore)Activator.CreateInstance(type));
            }
        }
    }
}
