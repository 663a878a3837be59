/*
 * Fills a target application's fields from a schema matching, one group of mappings at a time.
 * ApplyAsync brings the application to the foreground and measures how far the application's
 * rectangle is from the captured image area. For browsers it loads a per-application execution
 * cache. Mappings are split into table groups and single-field groups, and each group runs through
 * the table, date-time or simple path, all of which end in ExecuteFieldAsync. A UI automation
 * failure starts DOM auto-recovery, which rebuilds the remaining groups, and the cache is saved in
 * a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Execution.Engine;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationCore;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Properties;
using ExecutionContext = UiPath.Semantic.Activities.Execution.Engine.ExecutionContext;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Holds only injected services and the performance logger, so one instance can serve several
    /// requests; everything per request travels through parameters and the ExecutionContext.
    /// </summary>
    internal class ExecuteSchemaWithDriverService : IExecuteSchemaWithDriverService
    {
        private readonly IServiceResolver _serviceResolver;
        private readonly IFormFieldExecutor _executor;
        private readonly ITableExecutor _tableExecutor;
        private readonly IDriverService _driverService;
        private readonly IActivityActionService _activityActionService;
        private readonly IDOMAutoRecoveryService _autoRecoveryService;
        private readonly IConfigService _configService;
        private readonly IPersistenceService _persistenceService;
        private readonly IApplicationIdentifierProvider _applicationIdentifierProvider;
        private readonly IExecutionInteractionService _executionInteractionService;
        private readonly ITelemetryService _telemetryService;
        private readonly IPerformanceLogger _perfLogger;
        private readonly IBrowserDialogDetectorScopeFactory _dialogDetectorScopeFactory;

        public ExecuteSchemaWithDriverService(
        IServiceResolver serviceResolver,
        IFormFieldExecutor executor,
        ITableExecutor tableExecutor,
        IDriverService driverService,
        IActivityActionService activityActionService,
        IDOMAutoRecoveryService autoRecoveryService,
        IConfigService configService,
        IPersistenceService persistenceService,
        IApplicationIdentifierProvider applicationIdentifierProvider,
        IExecutionInteractionService executionInteractionService,
        ITelemetryService telemetryService,
        ITaggedLoggerFactory loggerFactory,
        IBrowserDialogDetectorScopeFactory dialogDetectorScopeFactory)
        {
            _serviceResolver = serviceResolver;
            _executor = executor;
            _tableExecutor = tableExecutor;
            _activityActionService = activityActionService;
            _autoRecoveryService = autoRecoveryService;
            _driverService = driverService;
            _configService = configService;
            _persistenceService = persistenceService;
            _executionInteractionService = executionInteractionService;
            _applicationIdentifierProvider = applicationIdentifierProvider;
            _telemetryService = telemetryService;
            _dialogDetectorScopeFactory = dialogDetectorScopeFactory;
            // Every method writes to this one logger, which is named after ApplyAsync, so all log
            // lines of a run share that step name.
            _perfLogger = loggerFactory.Create<ExecuteSchemaWithDriverService>().GetPerformanceLogger(nameof(ApplyAsync));
        }

        /// <summary>
        /// The whole run goes onto the thread pool with the caller's token, so a token that is
        /// already cancelled stops it before it starts.
        /// </summary>
        public Task ApplyAsync(ExecuteSchemaRequest request, CancellationToken token)
        {
            return Task.Run(async () =>
            {
                // A missing position becomes the default Rectangle, which equals Rectangle.Empty,
                // so a null result is rejected the same way as an empty one.
                var topLeftPosition = _driverService.GetPositionWithRetry(request.TargetApp).GetValueOrDefault();
                if (topLeftPosition == Rectangle.Empty)
                {
                    throw new UiNodeCannotGetRectangleException(UiPath_UIAutomationNext.DriverErrGetRectangle);
                }
                // The offset is the absolute distance on each axis. For example, an application at
                // (100,50) and an image area at (20,10) give (80,40). GetTargetNode later adds
                // this offset to the areas of elements that have no live node.
                var offset = new Point(
                    Math.Abs(topLeftPosition.X - request.ImageArea.X),
                    Math.Abs(topLeftPosition.Y - request.ImageArea.Y));
                var identifier = GetApplicationIdentifier(request.TargetApp, request.BrowserType);
                // Only browsers get a cache. If nothing is loaded (cache disabled, blank
                // identifier, load error or no stored entry), an empty container keyed by the
                // identifier is used instead, so new entries can still be added and saved.
                var cache = request.IsBrowser 
                    ? (await TryLoadExecutionCacheAsync(identifier) ?? new ExecutionCacheContainer(identifier))
                    : null;

                // This call ignores the request token and sits outside the try block, so the
                // finally save covers only the work that follows it.
                await _driverService.ToForegroundSafe(request.TargetApp, 0, CancellationToken.None);
                try
                {
                    // The dialog detector scope stays alive for the whole group loop and is
                    // disposed when the try block exits.
                    using var dialogDetectorScope = _dialogDetectorScopeFactory.CreateScope(request); 
                    // Mappings without a target or with an empty source value are dropped here, so
                    // later steps can assume that every source has a value.
                    var items = request.SchemaMatching.Mappings
                                                      .Where(p => CanUseSchemaMatchingElementForPaste(request.SchemaMatching, p))
                                                      .OrderByTargetPriority()
                                                      .ToList();
                    _perfLogger.StepStart("Start execution.");
                    // Holds the identifiers of groups that have already caused a recovery. If such
                    // a group fails again, it is skipped instead of recovered a second time, so
                    // the loop cannot recover forever on the same group.
                    var recoveredGroup = new HashSet<string>();
                    var groups = GetSchemaMatchingGroups(items).ToArray();
                    for (var groupIndex = 0; groupIndex < groups.Length; groupIndex++)
                    {
                        token.ThrowIfCancellationRequested();
                        var group = groups[groupIndex];
                        try
                        {
                            if (group.IsTable())
                            {
                                await ExecuteTableGroupAsync(request, group, offset, cache, token);
                            }
                            else if (group.IsDateTime())
                            {
                                await ExecuteDateTimeGroupAsync(request, group, offset, cache, token);
                            }
                            else
                            {
                                await ExecuteSimpleGroupAsync(request, group, offset, cache, token);
                            }
                        }
                        catch (UiAutomationException)
                        {
                            if (recoveredGroup.Contains(group.Identifier))
                            {
                                _perfLogger.Info?.Write($"Group already recovered. Continue execution. {group}.");
                                continue;
                            }
                            _perfLogger.Info?.Write($"Start recovery for {group}.");
                            // The failing group and all groups after it go to recovery. For
                            // example, a failure at index 3 of 5 passes groups 3 and 4.
                            var remaining = groups.Skip(groupIndex);
                            var recovered = await TryRecoverAsync(request, remaining, token);
                            // Null means the recovery threw, and empty means it found nothing.
                            // Either way the rest of the run is abandoned.
                            if (recovered.IsNullOrEmpty())
                            {
                                _perfLogger.Info?.Write($"End recovery. No field recovered. End execution. {group}.");
                                break;
                            }
                            _perfLogger.Info?.Write($"End recovery. Recovery successful. Retry execution. {group}.");
                            recoveredGroup.Add(group.Identifier);
                            // The recovered groups replace the array, and setting the index to -1
                            // makes the loop's increment restart at the first recovered group.
                            groups = recovered;
                            groupIndex = -1;
                        }
                    }
                    _perfLogger.StepStart("End execution.");
                }
                finally
                {
                    // Runs after success, cancellation or failure alike. For non-browser apps the
                    // cache is null, and TrySaveExecutionCacheAsync returns at its identifier
                    // check.
                    await TrySaveExecutionCacheAsync(cache);
                }

            }, token);
        }

        /// <summary>
        /// Reads the current row (row number -1) for the group and executes each field in order.
        /// Cancellation is checked on both sides of the pause wait, so a cancel issued while paused
        /// takes effect before the next field.
        /// </summary>
        private async Task ExecuteSimpleGroupAsync(ExecuteSchemaRequest request, SchemaMatchingGroup group, Point offset, ExecutionCacheContainer cache, CancellationToken token)
        {
            _perfLogger.Info?.Write($"Start execution for simple group. {group}.");

            var elements = await GetRowAsync(-1, request, group, token);
            token.ThrowIfCancellationRequested();

            foreach (var field in elements)
            {
                token.ThrowIfCancellationRequested();
                await request.Callback.WaitForPauseAsync();
                token.ThrowIfCancellationRequested();
                await ExecuteFieldAsync(request, field, offset, cache, token);
            }
        }

        /// <summary>
        /// Expects the callback to return at least one element for the group. If the first target
        /// carries date-time group info, that one mapping is split into one field per date-time
        /// component. Otherwise it runs unchanged, like a simple group.
        /// </summary>
        private async Task ExecuteDateTimeGroupAsync(ExecuteSchemaRequest request, SchemaMatchingGroup group, Point offset, ExecutionCacheContainer cache, CancellationToken token)
        {
            _perfLogger.Info?.Write($"Start execution for date time group. {group}.");

            var elements = await GetRowAsync(-1, request, group, token);
            token.ThrowIfCancellationRequested();

            var element = elements.First();
            if (element.TargetElement.TryGetDateTimeGroupInfo(out var dateTimeGroupInfo))
            {
                elements = GetDateTimeSchemaMatchingElements(element, dateTimeGroupInfo).ToArray();
            }

            foreach (var field in elements)
            {
                token.ThrowIfCancellationRequested();
                await request.Callback.WaitForPauseAsync();
                token.ThrowIfCancellationRequested();
                await ExecuteFieldAsync(request, field, offset, cache, token);
            }
        }

        /// <summary>
        /// Writes a table row by row, with Begin/EndTableExecutionAsync around all rows and
        /// Begin/EndRowExecutionAsync around each row.
        /// </summary>
        private async Task ExecuteTableGroupAsync(ExecuteSchemaRequest request, SchemaMatchingGroup group, Point offset, ExecutionCacheContainer cache, CancellationToken token)
        {
            _perfLogger.Info?.Write($"Start execution for table. {group}.");

            if (!group.Elements.Any())
            {
                return;
            }

            var firstColumn = group.Elements.First();
            // The first column's raw node stands for the whole table. If that column is not a raw
            // UI node, or scrolling it into view fails, the group is skipped without error.
            if (!firstColumn.TargetElement.TryGetRawUiNodeElement(out var rawTableNode) || !_driverService.TryScrollIntoView(rawTableNode.Node))
            {
                _perfLogger.Info?.Write($"Unable to bring table into view.");
                return;
            }

            try
            {
                await _tableExecutor.BeginTableExecutionAsync(firstColumn, token);
                token.ThrowIfCancellationRequested();

                // The row count comes from the callback, based on the column definitions built
                // from each column's source element.
                var rowCount = request.Callback.GetRowCount(group.Elements.Select(e => SchemaColumnDefinition.From(e.SourceElement)).ToArray());
                for (int rowNumber = 0; rowNumber < rowCount; rowNumber++)
                {
                    _perfLogger.Info?.Write($"Start execution for row {rowNumber}. {group}");

                    token.ThrowIfCancellationRequested();

                    var rowElements = await GetRowAsync(rowNumber, request, group, token);
                    token.ThrowIfCancellationRequested();

                    // An empty row is skipped and the loop moves on to the next row number.
                    // Because this happens before the try block, EndRowExecutionAsync is not
                    // called for that row.
                    if (!rowElements.Any()) // no more rows found
                    {
                        _perfLogger.Info?.Write($"No element found for table on row {rowNumber}. {group}.");
                        continue;
                    }

                    try
                    {
                        // If a row cannot be started, no further rows are attempted. The finally
                        // block below still calls EndRowExecutionAsync for this row.
                        if (!await _tableExecutor.BeginRowExecutionAsync(rowElements.First(), token))
                        {
                            _perfLogger.Info?.Write($"Unable to add row for table on row {rowNumber}. {group}.");
                            break;
                        }

                        // Goes through the columns in group order and pairs each with this row's
                        // element by TargetIdentifier. Columns absent from the row are skipped.
                        foreach (var element in group.Elements)
                        {
                            token.ThrowIfCancellationRequested();
                            await request.Callback.WaitForPauseAsync();

                            var field = rowElements.FirstOrDefault(e => e.TargetIdentifier == element.TargetIdentifier);
                            if (field == null)
                            {
                                continue;
                            }

                            // Resolves the concrete cell for this row number. A null result is
                            // only logged, and the other cells of the row still run.
                            var tableCellElement = await _tableExecutor.GetTableCellElementAsync(request, field, rowNumber, token);
                            token.ThrowIfCancellationRequested();

                            if (tableCellElement == null)
                            {
                                _perfLogger.Info?.Write($"Unable to find element {field.TargetElement.GetIdentifier()} for table on row {rowNumber}. {group}.");
                            }
                            else
                            {
                                await ExecuteFieldAsync(request, tableCellElement, offset, cache, token);
                            }
                        }
                    }
                    catch (DOMNoElementsDetectedException e)
                    {
                        // Compares the URL recorded when the target was indicated with the URL the
                        // driver reports now, ignoring case. A difference, including a missing
                        // indication URL, becomes a page-navigated error that ends the table. A
                        // match swallows the exception, and the next row continues.
                        e.Trace(TraceEventType.Error);
                        var actualUrl = request.IndicateTargetData?.Url;
                        var expectedUrl = _driverService.GetValue<string>(request.TargetApp, UiNodeAttribute.Url);
                        if (!string.Equals(actualUrl, expectedUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new Exception(UiPath_UIAutomationNext.PageNavigatedExceptionMessage);
                        }
                    }
                    finally
                    {
                        // Runs even after a failed row. A false result is only logged and does not
                        // stop the remaining rows.
                        if (!await _tableExecutor.EndRowExecutionAsync(request, rowElements.First(), token))
                        {
                            _perfLogger.Info?.Write($"Unable to save row for table on row {rowNumber}. {group}.");
                        }
                    }
                }
            }
            finally
            {
                await _tableExecutor.EndTableExecutionAsync(firstColumn, token);
            }
        }

        /// <summary>
        /// Runs before every execution attempt. An invalid node, or one outside the visible app
        /// content, raises InvalidNodeException; otherwise it waits for popups to disappear before
        /// input begins.
        /// </summary>
        private async Task ValidateTargetNode(ExecutionContext context, CancellationToken token)
        {
            var node = context.TargetNode;
            if (!_driverService.IsValid(node)) // Check overall node validity
                throw new InvalidNodeException();
           
            // Check if it is in visible area on app content
            if (!await _executionInteractionService.IsElementVisibleInAppContentAsync(context))
                throw new InvalidNodeException();

            await _executionInteractionService.WaitPopupDisappearAsync(context, token);
        }

        /// <summary>
        /// Returns null when no target node can be resolved, and ExecuteFieldAsync treats that as a
        /// skip. The context takes the request's window, app, browser and callback, plus the chosen
        /// input method and the escaped field.
        /// </summary>
        private async Task<ExecutionContext> CreateExecuteFieldContext(ExecuteSchemaRequest request, SchemaMatchingElement field, Point offset, ExecutionCacheContainer cache, IRawElement rawElem)
        {
            _perfLogger.Info?.Write($"Execute Source={field.SourceIdentifier} to Target={field.TargetIdentifier}");

            var targetNode = GetTargetNode(request.TargetApp, offset, field);
            if (targetNode is null)
            {
                _perfLogger.Info?.Write($"Execute stop. Target node not found..");
                return null;
            }
            _perfLogger.Info?.Write($"Got target node");

            var labelNode = GetLabelNode(field);
            _perfLogger.Info?.Write($"Got label node");

            InputMethod inputMethod = InputMethod.Default;
            // The debugger input method is chosen only when the request supports it and the raw
            // element is a UI node element with a live node. Image-area elements keep the default
            // method.
            if (request.IsDebuggerSupported)
            {
                if ((rawElem as IRawUiNodeElement)?.Node is not null)
                {
                    inputMethod = InputMethod.Debugger;
                }
            }

            if (_configService.IsDebugModeEnabled)
            {
                // Only in debug mode: the target is highlighted before input. The call ignores
                // cancellation.
                IHighlightData data = ActivityActionHelpers.GetHighlightData(targetNode);
                await _activityActionService.ExecuteAsync(data, CancellationToken.None);
            }

            _perfLogger.Info?.Write($"Execute {rawElem.ElementType}");

            // Escaping depends on the input method, so it must come after the method is chosen
            // above.
            field = RecreateSourceElementIfRequired(field, inputMethod);

            return new ExecutionContext
            {
                WindowHandles = request.WindowHandles,
                TargetApp = request.TargetApp,
                BrowserType = request.BrowserType,
                InputMethod = inputMethod,
                TargetNode = targetNode,
                LabelNode = labelNode,
                Matching = field,
                Callback = request.Callback,
                ServiceResolver = _serviceResolver,
            };
        }

        /// <summary>
        /// Validates the node, refreshes table cells, then executes, seeding the executor with any
        /// cached trace. Successful non-table results may then be written back into the cache.
        /// </summary>
        private async Task TryExecuteFieldAsync(ExecutionContext context, ExecutionCacheContainer cache, ExecutionCacheEntry cacheEntry, SchemaMatchingElement field, IRawElement rawElem, CancellationToken token)
        {
            await ValidateTargetNode(context, token);

            if (field.IsPartOfTable())
            {
                _perfLogger.Info?.Write($"Running UpdateTableCellElementIfNeededAsync for table cell element.");
                // Table cells are refreshed before execution because the cell element was resolved
                // for a specific row.
                await _tableExecutor.UpdateTableCellElementIfNeededAsync(context, token);
                token.ThrowIfCancellationRequested();
            }

            var result = await _executor.ExecuteAsync(context, new ExecutionOptions
            {
                Trace = cacheEntry?.Trace?.ToList(),
            }, token);

            // Table cells are never cached. Otherwise the entry is created or updated only when
            // ShouldCache agrees and a cache container exists.
            if (!field.IsPartOfTable() && ShouldCache(context, result, cacheEntry) && cache is not null)
            {
                _perfLogger.Info?.Write($"Caching execution for Type: {rawElem.ElementType}, AppIdentifier: {cache.Identifier}, Identifier: {field.TargetIdentifier}.");
                var cacheEntryExisted = cacheEntry is not null;
                if (!cacheEntryExisted)
                {
                    cacheEntry = new ExecutionCacheEntry(field.TargetIdentifier, rawElem.ElementType);
                    cache.Add(cacheEntry);
                }

                // An existing entry is overwritten with the new trace, and the context's typed bag
                // is copied into it, so the next run can both replay the trace and restore the
                // bag.
                cacheEntry.Trace = result.Trace;
                cacheEntry.TypedBag.CopyFrom(context.TypedBag);

                // Telemetry is sent without awaiting, so the field's execution does not wait on
                // it.
                _telemetryService.SendExecutionCacheAsync(cache.Identifier, cacheEntry, cacheEntryExisted).DoNotAwait();
            }
        }

        /// <summary>
        /// Wraps DOM auto-recovery between NotifyRecovery(true) and NotifyRecovery(false). Any
        /// exception, including an invalid application node, is reported and turned into null,
        /// which makes ApplyAsync stop.
        /// </summary>
        private async Task<SchemaMatchingGroup[]> TryRecoverAsync(ExecuteSchemaRequest request, IEnumerable<SchemaMatchingGroup> remaining, CancellationToken token)
        {
            try
            {
                request.Callback.NotifyRecovery(true);
                var node = request.TargetApp;
                if (!_driverService.IsValid(node)) // Check overall node validity
                {
                    throw new Exception(UiPath_UIAutomationNext.DestinationNotAvailableExceptionMessage);
                }
                var found = await _autoRecoveryService.RunAutoRecoveryAsync(new DOMAutoRecoveryRequest
                {
                    TargetNode = node,
                    BrowserType = request.BrowserType,
                    RemainingElements = remaining.SelectMany(g => g.Elements).ToList(),
                    RecoveryCache = (request.SchemaMatching.SourceSchema.DetectionData as DOMDetectionData)?.RecoveryCache,
                },
                token);
                // Recovered elements are regrouped and ordered the same way as the initial
                // mappings, so table columns are joined into one group again.
                return GetSchemaMatchingGroups(found.OrderByTargetPriority()).ToArray();
            }
            catch (Exception e)
            {
                await _telemetryService.SendExceptionAsync(e);
                return null;
            }
            finally
            {
                request.Callback.NotifyRecovery(false);
            }
        }

        #region Helpers
        /// <summary>
        /// Executes one mapping. FrameworkExecutionException is reported and swallowed so the next
        /// field still runs, while UiAutomationException is logged and rethrown so ApplyAsync can
        /// start recovery.
        /// </summary>
        private async Task ExecuteFieldAsync(
        ExecuteSchemaRequest request,
        SchemaMatchingElement field,
        Point offset,
        ExecutionCacheContainer cache,
        CancellationToken token)
        {
            try
            {
                // Ordinary string equality: a target that already holds exactly the source value
                // is left untouched.
                if (field.SourceElement.Value == field.TargetElement.Value)
                {
                    _perfLogger.Info?.Write($"Execute skipped, same value found. Source={field.SourceIdentifier} to Target={field.TargetIdentifier}");
                    return;
                }

                var rawElem = field.TargetElement.RawElement;
                if (rawElem is null)
                {
                    return;
                }

                var context = await CreateExecuteFieldContext(request, field, offset, cache, rawElem);
                if (context is null)
                {
                    return;
                }

                // Cached data is looked up by target identifier and element type. Its typed bag is
                // copied into the context before the first attempt, so both attempts start from
                // it.
                var cacheEntry = cache?.GetEntry(field.TargetIdentifier, rawElem.ElementType);
                if (cacheEntry is not null)
                {
                    _perfLogger.Info?.Write($"Populating context from cache for Type: {rawElem.ElementType}, AppIdentifier: {cache.Identifier}, Identifier: {field.TargetIdentifier}.");
                    context.TypedBag.CopyFrom(cacheEntry.TypedBag);
                }

                try
                {
                    await TryExecuteFieldAsync(context, cache, cacheEntry, field, rawElem, token);
                }
                catch (UiAutomationException e) when (e.ComExceptionErrorCode == 0x800402E3 && context.InputMethod != InputMethod.Default)
                {
                    context.InputMethod = InputMethod.Default;
                    await TryExecuteFieldAsync(context, cache, cacheEntry, field, rawElem, token);
                }
            }
            catch (FrameworkExecutionException e)
            {
                _telemetryService.SendException(e);
            }
            catch (UiAutomationException e)
            {
                _perfLogger.Info?.Write($"Execute Target={field.TargetIdentifier} failed with exception='{e.Message}'.");
                throw; // Do not tear apart stack trace 
            }
        }

        /// <summary>
        /// Caching needs the cache setting on, a browser context and a successful result. It then
        /// applies to a new entry or to one whose trace differs step by step. For example, a stored
        /// trace [a,b] against a result [a,c] is cached again, while [a,b] against [a,b] is not.
        /// </summary>
        private bool ShouldCache(
        IExecutionContext context,
        ExecutionResult result,
        ExecutionCacheEntry current)
        {
            if (!_configService.IsExecutionCacheEnabled)
            {
                return false;
            }
            if (!context.IsBrowser)
            {
                return false;
            }
            if (!result.IsSuccessful)
            {
                return false;
            }
            if (current is null)
            {
                return true;
            }
            if (!current.Trace.SequenceEqual(result.Trace))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the cache is disabled, the identifier is blank, or loading throws; the
        /// exception is reported, not rethrown. ApplyAsync then falls back to an empty container.
        /// </summary>
        private async Task<ExecutionCacheContainer> TryLoadExecutionCacheAsync(string identifier)
        {
            try
            {
                if (!_configService.IsExecutionCacheEnabled)
                {
                    return null;
                }
                if (string.IsNullOrWhiteSpace(identifier))
                {
                    return null;
                }
                return await _persistenceService.GetExecutionCacheAsync(identifier);
            }
            catch (Exception e)
            {
                _telemetryService.SendException(e);
                return null;
            }
        }

        /// <summary>
        /// Each skip reason is written as a step, and only a non-empty cache with an identifier is
        /// persisted. Exceptions are reported and swallowed so a failed save cannot hide the result
        /// of the run.
        /// </summary>
        private async Task TrySaveExecutionCacheAsync(ExecutionCacheContainer cache)
        {
            try
            {
                if (!_configService.IsExecutionCacheEnabled)
                {
                    _perfLogger.StepStart($"Save execution cache: False. Reason: Execution cache disabled.");
                    return;
                }

                if (string.IsNullOrWhiteSpace(cache?.Identifier))
                {
                    _perfLogger.StepStart($"Save execution cache: False. Reason: No identifier.");
                    return;
                }

                if (!cache.Any())
                {
                    _perfLogger.StepStart($"Save execution cache: False. Reason: No cache entry.");
                    return;
                }

                _perfLogger.StepStart($"Save execution cache: True.");
                await _persistenceService.SaveExecutionCacheAsync(cache);
            }
            catch (Exception e)
            {
                _telemetryService.SendException(e);
                return;
            }
        }

        /// <summary>
        /// The identifier combines the application path with the URL, but the URL is read only for
        /// a known browser type. For other apps it stays empty.
        /// </summary>
        private string GetApplicationIdentifier(IUiNodeX application, NBrowserType browserType)
        {
            var applicationPath = _driverService.GetAttribute<string>(application, UiNodeAttribute.Application);
            var url = string.Empty;
            if (browserType != NBrowserType.Unknown)
            {
                url = _driverService.GetAttribute<string>(application, UiNodeAttribute.Url);
            }
            return _applicationIdentifierProvider.GetApplicationIdentifier(applicationPath, url, browserType);
        }

        /// <summary>
        /// A raw element with a live node is used directly. Otherwise its area, shifted by the
        /// image offset, becomes the clipping region of a node derived from the app. Non-UI-node
        /// elements return null.
        /// </summary>
        private IUiNodeX GetTargetNode(IUiNodeX targetApp, Point imageAreaOffset, SchemaMatchingElement matchingElement)
        {
            if (matchingElement.TargetElement.RawElement is not IRawUiNodeElement rawElement)
            {
                return null;
            }
            if (rawElement.Node is not null)
            {
                return rawElement.Node;
            }
            // Rectangle is a struct, so Offset changes only this local copy and not the element's
            // stored area.
            var area = rawElement.Area;
            area.Offset(imageAreaOffset); // apply/remove app offset when image-based driver is used
            return GetUiNodeX(targetApp, area);
        }

        /// <summary>
        /// The clipping region is set on the node returned by Clone rather than on targetApp. A
        /// null clone yields null, which the caller treats as target not found.
        /// </summary>
        private IUiNodeX GetUiNodeX(IUiNodeX targetApp, Rectangle clippingRegion)
        {
            IUiNodeX result = _driverService.Clone(targetApp);
            if (result is null)
            {
                return null;
            }
            _driverService.SetClippingRegion(result, clippingRegion); // Set Clipping Region
            return result;
        }

        /// <summary>
        /// A negative row number asks the callback for the current row; zero or above asks for that
        /// numbered row.
        /// </summary>
        private static async Task<SchemaMatchingElement[]> GetRowAsync(int rowNumber, ExecuteSchemaRequest request, SchemaMatchingGroup group, CancellationToken token)
        {
            var r = new GetRowRequest(request.SchemaMatching, rowNumber, group.Elements.ToArray());
            return rowNumber < 0
                ? await request.Callback.GetCurrentRowAsync(r, token)
                : await request.Callback.GetRowAsync(r, token);
        }

        /// <summary>
        /// Table columns sharing a table identifier are gathered into one group. The group is added
        /// at the first column it meets, and the same list is appended to later. Every other
        /// mapping becomes its own group keyed by its target identifier. For example, A(table T),
        /// B, C(table T) give T{A,C} and B{B} before ordering by priority.
        /// </summary>
        private static IEnumerable<SchemaMatchingGroup> GetSchemaMatchingGroups(IEnumerable<SchemaMatchingElement> elements)
        {
            var tables = new Dictionary<string, List<SchemaMatchingElement>>();

            var results = new List<SchemaMatchingGroup>();

            foreach (var mapping in elements)
            {
                if (mapping.TargetElement.TryGetTableIdentifier(out var tableIdentifier))
                {
                    if (!tables.TryGetValue(tableIdentifier, out var tableElements))
                    {
                        tableElements = new List<SchemaMatchingElement>();
                        tables[tableIdentifier] = tableElements;
                        results.Add(new SchemaMatchingGroup(
                                        tableIdentifier,
                                        SchemaMatchingGroupType.Table,
                                        tableElements));
                    }
                    tableElements.Add(mapping);
                }
                else
                {
                    results.Add(new SchemaMatchingGroup(
                                    mapping.TargetIdentifier,
                                    mapping.TargetElement.GetSchemaMatchingGroupType(),
                                    new[] { mapping }));
                }
            }

            return results.OrderByTargetPriority();
        }

        /// <summary>
        /// Parses the source value with the group's format and invariant culture, and yields
        /// nothing if parsing fails. Each component then becomes its own mapping, with a cloned
        /// source and a new target keyed "Key (Component)" and a score of 1. The sequence is lazy
        /// until the caller calls ToArray.
        /// </summary>
        private static IEnumerable<SchemaMatchingElement> GetDateTimeSchemaMatchingElements(SchemaMatchingElement element, IDateTimeGroupInfo dateTimeGroupInfo)
        {
            if (!element.SourceElement.TryGetValueAsDatetime(new SemaDateTimeFormatInfo(dateTimeGroupInfo.GetFormat(), DateTimeFormatInfo.InvariantInfo), out var value))
            {
                yield break;
            }

            foreach (var dateTimeGroupElement in dateTimeGroupInfo.GetElements())
            {
                if (!TryGetSourceElementForDateTimeComponent(element.SourceElement, value, dateTimeGroupElement, out var sourceElement)
                 || !TryGetTargetElementForDateTimeComponent(element.TargetElement, dateTimeGroupElement, out var targetElement))
                {
                    continue;
                }
                yield return new SchemaMatchingElement
                {
                    SourceElement = sourceElement,
                    TargetElement = targetElement,
                    Score = 1
                };
            }
        }

        private static bool TryGetSourceElementForDateTimeComponent(ISchemaElement element, DateTime value, DateTimeGroupElement groupElement, [NotNullWhen(true)] out ISchemaElement sourceElement)
        {
            sourceElement = null;
            var format = groupElement.GetFormat();
            // Components with a blank format are skipped, because there is no way to render their
            // part of the date.
            if (string.IsNullOrWhiteSpace(format))
            {
                return false;
            }
            // ToString has no format provider here, so the current culture applies. For example,
            // format "MM" for a March date gives "03".
            sourceElement = element.Clone(
                key: $"{element.Key} ({groupElement.Component})",
                value: value.ToString(format));
            return true;
        }

        /// <summary>
        /// Always succeeds. The current value is known only for DOM raw UI node elements and is
        /// null otherwise. Bounds, raw element, label and priority come from the component and the
        /// original target.
        /// </summary>
        private static bool TryGetTargetElementForDateTimeComponent(ISchemaElement element, DateTimeGroupElement groupElement, out SchemaElement schemaElement)
        {
            string value = null;
            if (groupElement.Element is DOMRawUiNodeElement rawUiNodeElement)
            {
                value = rawUiNodeElement.Value;
            }
            schemaElement = new SchemaElement(key: $"{element.Key} ({groupElement.Component})")
            {
                Value = value,
                Bounds = groupElement.Element.Area,
                RawElement = groupElement.Element,
                RawLabel = element.RawLabel,
                ExecutionPriority = element.ExecutionPriority,
            };
            return true;
        }

        /// <summary>
        /// Returns the label's live node when the label is a raw UI node element, and null
        /// otherwise.
        /// </summary>
        private static IUiNodeX GetLabelNode(SchemaMatchingElement matchingElement)
        {
            if (matchingElement.TargetElement.RawLabel is not IRawUiNodeElement rawLabel)
            {
                return null;
            }
            return rawLabel.Node;
        }

        /// <summary>
        /// Keeps only mappings with a target and a non-empty source value; null and empty values
        /// are both excluded.
        /// </summary>
        private static bool CanUseSchemaMatchingElementForPaste(SchemaMatching matching, SchemaMatchingElement element)
        {
            if (element.TargetElement is null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(element.SourceElement.Value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Escapes special key markers according to the input method. A new element is built only
        /// when escaping changes the value, keeping the score and target, so unchanged fields are
        /// returned as the same instance.
        /// </summary>
        private static SchemaMatchingElement RecreateSourceElementIfRequired(SchemaMatchingElement field, InputMethod inputMethod)
        {
            var original = field.SourceElement?.Value;
            var value = original.EscapeSpecialKeyMarkers(inputMethod);
            if (value != original)
            {
                return new SchemaMatchingElement
                {
                    Score = field.Score,
                    SourceElement = field.SourceElement?.Clone(value: value),
                    TargetElement = field.TargetElement,
                };
            }
            return field;
        }
        #endregion
    }
}
