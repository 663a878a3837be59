/*
 * Rebuilds the search index by feeding creation events into SearchHandler, and records each
 * rebuild as a SearchIndexEntity row. RebuildIndexAsync picks a strategy: either replay the stored
 * event log in timestamp order, or read current test cases, requirements and test sets and build
 * matching Created and label events from them. Before either run, a start row is saved and the
 * user's index is dropped. FinishedAt is stamped only after a run completes without throwing.
 * GetLastRebuildAsync reads back the newest finished row, and the _rebuilding flag turns away a
 * rebuild that starts while another is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Operations.Persistence;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Abstractions.Enums;
using UiPath.TestManagementHub.Search.Domain;
using UiPath.TestManagementHub.Search.Handlers;
using UiPath.TestManagementHub.Search.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Search.Services.Impl;
/// <summary>
///     Implementation of <see cref="IReindexService" />
/// </summary>
[UnitOfWork(false, "No consistency expectation here; should be soon deprecated")]
public class ReindexService : IReindexService
{
    private readonly IDbContextProvider<OperationsDbContext> _opdbContextProvider;
    private readonly IDbContextProvider<SearchIndexDbContext> _sidbContextProvider;
    private readonly IServiceUtilities<ReindexService> _serviceUtilities;
    private readonly SearchHandler _searchHandler;
    private readonly ISearchServiceWrite _searchServiceWrite;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Set while a rebuild runs and cleared in the finally block. IsRebuilding reads it so a second
    /// call returns early instead of rebuilding alongside.
    /// </summary>
    private bool _rebuilding;
    /// <summary>
    ///     Initializes a new instance of the <see cref="ReindexService" /> class.
    /// </summary>
    /// <param name="opdbContextProvider">The db context provider for operations database.</param>
    /// <param name="sidbContextProvider">The db context provider for search index database.</param>
    /// <param name="serviceUtilities">The service utilities.</param>
    /// <param name="searchHandler">The search handler.</param>
    /// <param name="searchServiceWrite">The search service write.</param>
    /// <param name="serviceScopeFactory">The service scope factory.</param>
    public ReindexService(
        IDbContextProvider<OperationsDbContext> opdbContextProvider,
        IDbContextProvider<SearchIndexDbContext> sidbContextProvider,
        IServiceUtilities<ReindexService> serviceUtilities,
        SearchHandler searchHandler,
        ISearchServiceWrite searchServiceWrite,
        IServiceScopeFactory serviceScopeFactory)
    {
        // Every dependency is required, so a missing one fails at construction rather than partway
        // through a rebuild.
        _opdbContextProvider = opdbContextProvider ?? throw new ArgumentNullException(nameof(opdbContextProvider));
        _sidbContextProvider = sidbContextProvider ?? throw new ArgumentNullException(nameof(sidbContextProvider));
        _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
        _searchHandler = searchHandler ?? throw new ArgumentNullException(nameof(searchHandler));
        _searchServiceWrite = searchServiceWrite ?? throw new ArgumentNullException(nameof(searchServiceWrite));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    /// <inheritdoc />
    public async Task RebuildIndexAsync(RebuildStrategy rebuildStrategy)
    {
        var currentRebuild = Guid.Empty;

        _serviceUtilities.Logger.LogDebug($"Starting rebuild of SearchIndex with strategy {Enum.GetName(typeof(RebuildStrategy), rebuildStrategy)}.");
        // The services resolved in the FromTables branch come from this scope, which the using
        // declaration disposes when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();

        if (IsRebuilding())
        {
            _serviceUtilities.Logger.LogDebug("Trying to rebuild when rebuild is already running.");
            return;
        }

        try
        {
            _rebuilding = true;
            var opDbContext = _opdbContextProvider.GetDbContext();
            switch (rebuildStrategy)
            {
                case RebuildStrategy.FromEventsLog:
                    {
                        currentRebuild = await CreateRebuildEntity(rebuildStrategy);
                        // This sequence is lazy. EF evaluates it when the query below runs and
                        // turns Contains into a membership filter on MessageType.
                        var eventNames = _searchHandler.GetEventTypes().Select(elem => elem.FullName);
                        // Sorting ascending by Timestamp replays events in the order they were
                        // logged. The whole matching log is loaded into memory.
                        var loggedMessages = await
                                        opDbContext.LoggedMessages
                                                   .Where(elem => eventNames.Contains(elem.MessageType))
                                                   .OrderBy(elem => elem.Timestamp)
                                                   .ToListAsync();
                        var mappingTable = new Dictionary<string, Type>();
                        // Dictionary.Add throws on a duplicate FullName. That aborts the rebuild
                        // through the outer catch before the index is dropped, leaving the start
                        // row with a null FinishedAt.
                        foreach (var eventType in _searchHandler.GetEventTypes())
                            mappingTable.Add(eventType.FullName, eventType);
                        // The index is dropped before replay so the Created events rebuild it from
                        // empty. A null UserContext throws here, after the start row has already
                        // been saved.
                        _searchServiceWrite.DropIndex(_serviceUtilities.OperationContextAccessor.OperationContext.UserContext.UserId);
                        foreach (var loggedMessage in loggedMessages)
                        {
                            try
                            {
                                // The lookup finds a type because the query kept only message
                                // types whose names came from GetEventTypes.
                                var message = JsonConvert.DeserializeObject(loggedMessage.SerializedMessage, mappingTable[loggedMessage.MessageType]);
                                await Handle(message);
                            }
                            catch (Exception e)
                            {
                                // Any per-message failure, such as bad JSON or a handler
                                // exception, is logged and skipped, so one bad message does not
                                // stop the replay. RuntimeBinderException is already caught inside
                                // Handle.
                                _serviceUtilities.Logger.LogInformation($"Could not find Type: {loggedMessage.MessageType} in TypeList from SearchHandler. Not implemented?. Reason: {e.Message}");
                            }
                        }

                        break;
                    }
                case RebuildStrategy.FromTables:
                    {
                        currentRebuild = await CreateRebuildEntity(rebuildStrategy);
                        var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
                        var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
                        var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
                        var objectLabelService = scope.ServiceProvider.GetRequiredService<IObjectLabelService>();
                        // As in the event-log branch, the index is cleared first and then
                        // repopulated, here in the order test cases, requirements, then test sets.
                        _searchServiceWrite.DropIndex(_serviceUtilities.OperationContextAccessor.OperationContext.UserContext.UserId);
                        foreach (var testCase in await testCaseService.GetAllAsync())
                        {
                            var testCaseCreated = _serviceUtilities.Mapper.Map<TestCaseCreated>(testCase);
                            await _searchHandler.Handle(testCaseCreated);
                            // Labels are replayed right after their owner's Created event, using
                            // the mapped event's Id as the object id.
                            await HandleObjectLabel(testCaseCreated.Id, objectLabelService, ObjectType.TestCase);
                        }

                        foreach (var requirement in await requirementService.GetAllAsync())
                        {
                            var requirementCreated = _serviceUtilities.Mapper.Map<RequirementCreated>(requirement);
                            await _searchHandler.Handle(requirementCreated);
                            await HandleObjectLabel(requirementCreated.Id, objectLabelService, ObjectType.Requirement);
                        }

                        foreach (var testSet in await testSetService.GetAllAsync())
                        {
                            var testSetCreated = _serviceUtilities.Mapper.Map<TestSetCreated>(testSet);
                            await _searchHandler.Handle(testSetCreated);
                            await HandleObjectLabel(testSetCreated.Id, objectLabelService, ObjectType.TestSet);
                        }

                        break;
                    }
                default:
                    // No start row is created for an unknown strategy, so nothing is left
                    // unfinished. The exception still passes through the catch below and is
                    // logged.
                    _rebuilding = false;
                    throw new NotImplementedException("Strategy requested not implemented.");
            }
        }
        catch (Exception ex)
        {
            _serviceUtilities.Logger.LogError(ex, "Failed building index.");
            // Rethrowing skips the completion step below. For example, a failed FromTables run
            // leaves its row with FinishedAt null, and GetLastRebuildAsync will never return it.
            throw;
        }
        finally
        {
            _rebuilding = false;
        }

        // currentRebuild stays Guid.Empty unless a strategy branch saved a start row.
        if (currentRebuild != Guid.Empty)
        {
            var siDbContext = _sidbContextProvider.GetDbContext();
            // SingleAsync throws if the row saved by CreateRebuildEntity cannot be found.
            var si = await siDbContext.SearchIndex.SingleAsync(x => x.Id == currentRebuild);
            si.FinishedAt = DateTime.UtcNow;
            siDbContext.Update(si);
            await siDbContext.SaveChangesAsync();
        }

        _serviceUtilities.Logger.LogDebug($"Rebuild of SearchIndex with strategy {Enum.GetName(typeof(RebuildStrategy), rebuildStrategy)} finished.");
    }

    /// <inheritdoc />
    public bool IsRebuilding()
    {
        return _rebuilding;
    }

    /// <inheritdoc />
    public async Task<SearchIndexDto> GetLastRebuildAsync()
    {
        var mapper = _serviceUtilities.Mapper;
        // Only completed rebuilds count, and the newest FinishedAt wins. With no finished row,
        // FirstOrDefaultAsync yields null, and that null is what gets passed to the mapper.
        var index = await _sidbContextProvider.GetDbContext().SearchIndex.Where(x => x.FinishedAt != null)
                                              .OrderByDescending(x => x.FinishedAt)
                                              .FirstOrDefaultAsync();
        return mapper.Map<SearchIndexDto>(index);
    }

    private async Task HandleObjectLabel(Guid objectId, IObjectLabelService objectLabelService, ObjectType objectType)
    {
        var labels = await objectLabelService.GetLabelsByObjectIdAsync(objectId);
        foreach (var label in labels)
        {
            // CorrelationId is Guid.Empty because this event is built from stored labels rather
            // than taken from a logged message.
            var olc = new ObjectLabelCreated
                      {
                          CorrelationId = Guid.Empty,
                          Label = label.Name,
                          ObjectId = objectId,
                          ObjectType = objectType
                      };
            await _searchHandler.Handle(olc);
        }
    }

    private async Task Handle(object @event)
    {
        try
        {
            // Casting to dynamic makes overload resolution happen at runtime on the event's real
            // type. If SearchHandler has no matching Handle overload, a RuntimeBinderException is
            // raised, logged and swallowed.
            await _searchHandler.Handle(@event as dynamic);
        }
        catch (RuntimeBinderException ex)
        {
            _serviceUtilities.Logger.LogInformation($"Could not call Handle method. Reason: {ex.Message}");
        }
    }

    private async Task<Guid> CreateRebuildEntity(RebuildStrategy rebuildStrategy)
    {
        // The row starts with FinishedAt null and is completed only by RebuildIndexAsync after a
        // successful run. DoneBy falls back to Guid.Empty when there is no user context.
        var entity = new SearchIndexEntity
                     {
                         CorrelationId = _serviceUtilities.OperationContextAccessor.OperationContext.CorrelationId,
                         Strategy = rebuildStrategy,
                         StartedAt = DateTime.UtcNow,
                         FinishedAt = null,
                         DoneBy = _serviceUtilities.OperationContextAccessor.OperationContext.UserContext?.UserId ?? Guid.Empty
                     };
        // Stamps the tenant from the current operation context onto the row before it is saved.
        entity.WithTenantId(_serviceUtilities.OperationContextAccessor.OperationContext);
        var siContext = _sidbContextProvider.GetDbContext();
        siContext.Add(entity);
        await siContext.SaveChangesAsync();
        // This Id is the key RebuildIndexAsync later looks up to set FinishedAt.
        return entity.Id;
    }
}
