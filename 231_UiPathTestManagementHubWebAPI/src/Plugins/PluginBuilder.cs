/*
 * Lets each plugin initializer register its parts with the host. Handler types are recorded in the
 * shared PluginData for later lookup and are also added to the service collection. Controllers,
 * authentication, database contexts, hosted services and background tasks go straight into the
 * services. Every method except AddTaskHandler returns the builder, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using AutoMapper;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authentication;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.WebAPI.Plugins
{
    public sealed class PluginBuilder : IPluginBuilder
    {
        private readonly PluginData _pluginData;
        private readonly PluginConfiguration _configuration;

        public IServiceCollection Services { get; }

        public PluginBuilder(IServiceCollection services, PluginConfiguration pluginConfiguration, PluginData pluginData)
        {
            _pluginData = pluginData;
            _configuration = pluginConfiguration;
            Services = services;
        }

        /// <summary>
        /// Handlers for an event accumulate in registration order, and registering the same handler
        /// twice lists it twice. Each handler is registered as scoped, so it is resolved once per
        /// scope.
        /// </summary>
        public IPluginBuilder AddEventHandler<TEvent, THandler>()
            where TEvent : EventBase where THandler : class, IConnectorEventHandler<TEvent>
        {
            var eventType = typeof(TEvent);
            if (!_pluginData.EventHandlers.TryGetValue(eventType, out var handlerList))
            {
                handlerList = new List<Type>();
            }

            var handlerType = typeof(THandler);
            handlerList.Add(handlerType);
            // Written back so that a newly created list gets stored; for an existing list this
            // stores the same reference again.
            _pluginData.EventHandlers[eventType] = handlerList;

            Services.AddScoped(handlerType);
            return this;
        }

        /// <summary>
        /// Allows only one handler per command type and domain; for example, a second handler for
        /// the same command in domain "a" throws, while one for domain "b" is accepted.
        /// </summary>
        public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : DomainCommandBase
                                                                                 where THandler : class, IConnectorCommandHandler<TCommand>
        {
            // Both checks throw before anything is stored or registered, so a failed call leaves
            // the registry and the services unchanged.
            if (string.IsNullOrWhiteSpace(domain))
            {
                throw new ArgumentException("Domain on command event handler has to be set.");
            }

            var eventType = typeof(TCommand);
            if (_pluginData.CommandHandlers.TryGetValue(eventType, out var commandHandler))
            {
                if (commandHandler.ContainsKey(domain))
                {
                    throw new InvalidOperationException("Can not register multiple command handlers for the same event in the same domain");
                }
            }
            else
            {
                commandHandler = new Dictionary<string, Type>();
            }

            var handlerType = typeof(THandler);
            commandHandler.Add(domain, handlerType);
            _pluginData.CommandHandlers[eventType] = commandHandler;

            Services.AddScoped(handlerType);
            return this;
        }

        public IPluginBuilder AddControllers(Assembly assembly)
        {
            // Makes MVC discover controllers in the plugin's assembly as well as in the host's.
            Services.AddControllers()
                .AddApplicationPart(assembly);

            return this;
        }

        public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : ITokenCheckService
        {
            // Each policy gets its own scheme; for example, policy "ConnectorToken" uses scheme
            // "ConnectorTokenScheme".
            var schemaName = validTokenPolicy + "Scheme";
            Services.AddAuthentication().AddScheme<ConnectorApiTokenAuthenticationSchemeOptions, ConnectorApiTokenAuthenticationHandler<TTokenCheckService>>(schemaName, op => { });
            Services.AddAuthorization(options =>
            {
                options.AddPolicy(validTokenPolicy, policy =>
                {
                    // To satisfy the policy, authentication must go through this plugin's scheme
                    // and produce a "tm.tid" claim.
                    policy.RequireAuthenticatedUser();
                    policy.RequireClaim("tm.tid");
                    policy.AuthenticationSchemes.Add(schemaName);
                });
            });

            return this;
        }

        public IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory)
            where TDbContext : DbContextBase
        {
            // The options are built once and shared by every context the factory creates, with the
            // connection string taken from the plugin configuration.
            var optionsBuilder = new DbContextOptionsBuilder();
            optionsBuilder.UseSqlServer(_configuration.DbConnectionString);
            optionsBuilder.UseLazyLoadingProxies();
            var dbOptions = optionsBuilder.Options;

            // Registered as transient, so every resolution calls the factory and yields a new
            // context built with the IContextPropertiesProvider of the resolving provider.
            Services.AddTransient((s =>
            {
                var connectorContextProvider = s.GetRequiredService<IContextPropertiesProvider>();
                return dbContextInstanceFactory.Invoke(connectorContextProvider, dbOptions);
            }));

            return this;
        }

        public IPluginBuilder AddHostedService<T>() where T : BackgroundService
        {
            // The hosted service resolves this same singleton, so the running instance can also be
            // injected elsewhere.
            Services.AddSingleton<T>();
            Services.AddHostedService(serviceProvider => serviceProvider.GetService<T>());
            return this;
        }

        public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile
        {
            // Only recorded here; the profiles reach AutoMapper when PluginManager.LoadMappers
            // reads this list.
            _pluginData.MapperProfiles.Add(typeof(TProfile));
            return this;
        }

        public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new()
        {
            // Read into a local now, so the scheduler callback uses this value.
            var connectionString = _configuration.DbConnectionString;
            Services.AddScheduler(scheduler =>
            {
                scheduler.AddTaskService<TTask>(connectionString, tableName, schemaName);
            });
            return this;
        }

        /// <summary>
        /// Returns nothing, so it ends a call chain.
        /// </summary>
        public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler
        {
            Services.AddScheduler(scheduler =>
            {
                scheduler.AddTaskHandler<T>(ServiceLifetime.Scoped);
            });
        }
    }
}
