/*
 * Fluent registration surface that a plugin uses to add its parts to the host. Most methods return
 * the builder so calls can be chained, and Services exposes the underlying collection for anything
 * the named methods do not cover. A plugin can register event and command handlers, controllers
 * from an assembly, URL-token authorization backed by its own token-check service, a database
 * context built by a factory, hosted services, mapper profiles and background tasks.
 */
using System.Reflection;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

public interface IPluginBuilder
{
    IServiceCollection Services { get; }

    IPluginBuilder AddEventHandler<TEvent, THandler>()
        where TEvent : EventBase
        where THandler : class, IConnectorEventHandler<TEvent>;

    /// <summary>
    /// Command handlers are registered together with a domain string.
    /// </summary>
    IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain)
        where TCommand : DomainCommandBase
        where THandler : class, IConnectorCommandHandler<TCommand>;

    IPluginBuilder AddControllers(Assembly assembly);

    IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy)
        where TTokenCheckService : ITokenCheckService;

    IPluginBuilder AddDbContext<TDbContext>(Func<IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory)
        where TDbContext : DbContextBase;

    IPluginBuilder AddHostedService<T>() where T : BackgroundService;

    IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile;

    /// <summary>
    /// Background tasks take the name and schema of the table they are stored in.
    /// </summary>
    IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName)
        where TTask : class, IBackgroundTaskInfo, new();
    
    /// <summary>
    /// Returns void, so it must be the last call in a chain.
    /// </summary>
    void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler;
}
