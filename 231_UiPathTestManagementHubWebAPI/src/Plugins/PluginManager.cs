/*
 * Process-wide plugin coordinator. It finds plugin initializers, runs them against one
 * PluginBuilder, and then answers handler and mapper lookups from the PluginData they filled.
 * LoadServices must run before LoadMappers and before the handler lookups, which otherwise see
 * empty registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

namespace UiPath.TestManagementHub.WebAPI.Plugins
{
    public sealed class PluginManager : IPluginManager
    {
        private static PluginManager _instance;
        private readonly PluginData _pluginData = new();

        private List<IPluginInitializer> _plugins;
        private List<IPluginInitializer> Plugins => _plugins ??= PluginAssemblyLoader.GetInstances<IPluginInitializer>();

        internal static PluginManager GetInstance()
        {
            // Creates the single shared instance on the first call.
            return _instance ??= new PluginManager();
        }

        public void LoadServices(IServiceCollection services, PluginConfiguration configuration)
        {
            var pluginBuilder = new PluginBuilder(services, configuration, _pluginData);

            // Lower Priority values initialize first.
            foreach (var plugin in Plugins.OrderBy(a => a.Priority))
            {
                plugin.Initialize(pluginBuilder);
            }
        }

        public void LoadMappers(IMapperConfigurationExpression mc)
        {
            foreach (var type in _pluginData.MapperProfiles)
            {
                mc.AddProfile(type);
            }
        }

        public IReadOnlyList<Type> GetHandlerTypes(Type type)
        {
            if (!_pluginData.EventHandlers.TryGetValue(type, out var handlers))
            {
                handlers = new List<Type>();
            }

            // Returns a copy, so callers cannot change the registry; an unregistered event type
            // gets an empty list.
            return handlers.ToList().AsReadOnly();
        }

        public Type GetCommandHandlerType(Type commandType, string domain)
        {
            if (!_pluginData.CommandHandlers.TryGetValue(commandType, out var handler))
            {
                return null;
            }

            // Yields null when the command type or the domain has no handler.
            handler.TryGetValue(domain, out var handlerType);
            return handlerType;
        }

        public IList<T> GetPlugins<T>() where T : IPlugin
        {
            // Not cached: unlike the initializer list above, each call creates new instances.
            return PluginAssemblyLoader.GetInstances<T>();
        }
    }
}
