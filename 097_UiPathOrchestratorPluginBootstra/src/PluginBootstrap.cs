using System;
using System.Collections.Generic;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Loads the plugin files found by every locator and hands each assembly to the register. A
    /// plugin that is invalid, fails to load or fails to register is logged and skipped, so it
    /// never stops the others.
    /// </summary>
    public class PluginBootstrap
    {
        private readonly IEnumerable<IPluginsLocator> _locators;
        private readonly IPluginRegister _pluginRegister;
        private readonly AssemblyValidator _assemblyValidator;
        private readonly IAssemblyLoader _assemblyLoader;
        private readonly ILogger _logger;

        public PluginBootstrap(IEnumerable<IPluginsLocator> locators, IPluginRegister pluginRegister,
            AssemblyValidator assemblyValidator, IAssemblyLoader assemblyLoader, ILogger logger)
        {
            _locators = locators;
            _pluginRegister = pluginRegister;
            _assemblyValidator = assemblyValidator;
            _assemblyLoader = assemblyLoader;
            _logger = logger;
        }

        public void Register()
        {
            foreach (var locator in _locators)
            {
                foreach (var pluginFile in locator.GetPluginFiles())
                {
                    if (!_assemblyValidator.IsValid(pluginFile, out var error))
                    {
                        _logger.Error(error);
                        continue;
                    }

                    try
                    {
                        _pluginRegister.Register(_assemblyLoader.LoadFrom(pluginFile));
                        _logger.Info($"Plugin '{pluginFile}' registered.");
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($"Could not register plugin '{pluginFile}'.", ex);
                    }
                }
            }
        }
    }
}
