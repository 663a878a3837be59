using System.Text.Json;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Repositories;

namespace UiPath.ResourceCatalogService.Application;

/// <summary>
/// Applies an event, once a protocol has read its envelope, to the catalog through the services
/// over the given context. Folder events ("folders.create", "folders.update", "folders.delete")
/// carry the folder as JSON; events of other names are logged and skipped.
/// </summary>
public abstract class EventProcessorBase
{
    private static readonly JsonSerializerOptions ContentOptions = new(JsonSerializerDefaults.Web);

    private readonly ILogger _logger;

    protected EventProcessorBase(ILogger logger)
    {
        _logger = logger;
    }

    protected Task ProcessInternalAsync(EventWrapper eventWrapper, EntitiesDbContext entitiesDbContext)
    {
        var eventName = eventWrapper.EventName?.ToLowerInvariant();
        if (eventName is not ("folders.create" or "folders.update" or "folders.delete"))
        {
            _logger.LogInformation("No handler for event {EventName} ({EventId}); skipped", eventWrapper.EventName, eventWrapper.EventId);
            return Task.CompletedTask;
        }

        var folder = JsonSerializer.Deserialize<FolderModel>(eventWrapper.EventContent, ContentOptions);
        // The envelope carries the tenant and time of the change where the content leaves them out.
        if (folder.TenantKey == Guid.Empty)
        {
            folder.TenantKey = eventWrapper.TenantKey ?? Guid.Empty;
        }

        if (folder.Timestamp == default)
        {
            folder.Timestamp = eventWrapper.CreationTime;
        }

        var foldersService = new FoldersService(new FolderRepository(entitiesDbContext), new EntityRepository(entitiesDbContext),
            new UnitOfWork(entitiesDbContext), new CategoryLogger<EntitiesService>(_logger));

        return eventName switch
        {
            "folders.create" => foldersService.InsertAsync(folder),
            "folders.update" => foldersService.UpdateAsync(folder),
            _ => foldersService.DeleteAsync(folder),
        };
    }

    private sealed class CategoryLogger<T>(ILogger logger) : ILogger<T>
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => logger.BeginScope(state);

        public bool IsEnabled(LogLevel logLevel) => logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
            logger.Log(logLevel, eventId, state, exception, formatter);
    }
}
