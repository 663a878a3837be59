/*
 * Writes values into an SAP web table through the ITableStrategy lifecycle.
 * BeginTableExecutionAsync takes the table node from the first column's target and opens a
 * request-monitor scope on it. BeginRowExecutionAsync prepares a row and extracts the table's
 * elements into _tableElements, and GetTableCellElementAsync then picks a cell from those elements
 * by raw key and row. EndTableExecutionAsync clears the shared state. Subclasses change the
 * behaviour through virtual hooks such as SupportsNewRows, AddNewRow and GetTableElements, and a
 * row's cells are found by walking up the node tree to the SAP row attribute.
 */
using System.Diagnostics;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Execution;

internal abstract class SAPTableExecutionStrategy : ITableStrategy
{
    /// <summary>
    /// Retry settings for the element stabilization loop in InitializeRow, passed to Retry as the
    /// attempt count and the delay between attempts.
    /// </summary>
    private const int RETRY_COUNT = 5;
    private const int DELAY_BETWEEN_RETRIES_MS = 20;
    /// <summary>
    /// Time bound for a single stabilization attempt: if one extraction took longer than this, its
    /// result is accepted even though the element count changed.
    /// </summary>
    private const int EXTRACTION_TIME_LIMIT_MS = 1000;
    private readonly IDOMExtractorService _domExtractorService;
    private readonly IDriverBrowserService _driverBrowserService;
    /// <summary>
    /// Non-framework DOM elements from the latest table extraction; empty until InitializeRow runs,
    /// and reset by EndTableExecutionAsync.
    /// </summary>
    private IEnumerable<ISchemaElement> _tableElements = [];

    /// <summary>
    /// Row number last filtered by GetRowElements, where -1 means no row has been filtered yet;
    /// _rowElements holds the elements that GetCellElement last selected.
    /// </summary>
    private int        _cachedRow     = -1;
    private ISchemaElement[] _rowElements = [];


    protected SAPTableExecutionStrategy(
        IDriverService driverService,
        IDOMExtractorService domExtractorService,
        IActivityActionService actionService,
        ISemaJsRunnerService jsRunnerService,
        ITaggedLoggerFactory loggerFactory,
        IDriverBrowserService driverBrowserService,
        IServerConfigurationService configurationService)
    {
        DriverService = driverService;
        ActionService = actionService;
        Logger = loggerFactory.Create<SAPTableExecutionStrategy>();
        ConfigurationService = configurationService;
        JsRunnerService = jsRunnerService;
        _domExtractorService = domExtractorService;
        _driverBrowserService = driverBrowserService;
    }

    protected ISemaJsRunnerService JsRunnerService { get; }

    protected IServerConfigurationService ConfigurationService { get; }

    protected WebRequestsMonitorScope? RequestsMonitorScope { get; private set; }

    protected IActivityActionService ActionService { get; }

    protected IDriverService DriverService { get; }

    protected ITaggedLogger Logger { get; }

    protected DOMRawUiNodeElement? ExecutingTable { get; private set; }

    public async Task BeginTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token)
    {
        // Only a DOM-backed target gives a table; otherwise ExecutingTable stays null and
        // BeginRowExecutionAsync returns false for every row.
        ExecutingTable = GetTableDOMRawElement(firstColumn);
        if (ExecutingTable is null)
        {
            return;
        }

        // The scope is tied to the table node so that this method and InitializeRow can wait on
        // web requests through it.
        RequestsMonitorScope = new WebRequestsMonitorScope(_driverBrowserService, ExecutingTable.Node);
        // Resetting the row cache keeps cells from an earlier table from being reused.
        _rowElements = [];
        _cachedRow = -1;
        await BeginExecution(token);
        // Waits on requests that the subclass BeginExecution hook may have started before any row
        // is processed.
        await RequestsMonitorScope.WaitForRequests(token, -1);
    }

    public Task<SchemaMatchingElement?> GetTableCellElementAsync(ExecuteSchemaRequest executeSchemaRequest, SchemaMatchingElement element, int rowNumber, CancellationToken token)
    {
        Logger.Verbose?.Write($"Getting cell for target: {element.TargetElement.RawKey} -> Value to write: {element.SourceElement.Value}");

        var rowToPaste = rowNumber;

        // With new-row support, rowToPaste -1 makes GetRowElements skip row filtering, so the
        // first extracted element whose RawKey matches is used.
        if (SupportsNewRows())
        {
            Logger.Verbose?.Write("Adding new row is supported. Setting rowToPaste = -1.");

            rowToPaste = -1;
        }

        var cellElement = GetCellElement(_tableElements, element.TargetElement.RawKey, rowToPaste);
        if (cellElement is null)
        {
            Logger.Verbose?.Write("Cell not found");
            return Task.FromResult<SchemaMatchingElement?>(null);
        }

        Logger.Verbose?.Write("Cell found");

        // The source value and score are kept, but the target is rebuilt as a cell bound to the
        // column's table.
        return Task.FromResult<SchemaMatchingElement?>(new SchemaMatchingElement
        {
            TargetElement = SchemaElementCell.From(cellElement, element.TargetElement.GetTable()),
            SourceElement = element.SourceElement,
            Score = element.Score
        });
    }

    public Task UpdateTableCellElementIfNeededAsync(
        IExecutionContext context,
        CancellationToken token)
    {
        return UpdateTableCellElementIfNeeded(context, token);
    }

    /// <summary>
    /// Nothing is done per row here, and the method reports success.
    /// </summary>
    public Task<bool> EndRowExecutionAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, CancellationToken token)
    {
        return Task.FromResult(true);
    }

    public async Task<bool> BeginRowExecutionAsync(SchemaMatchingElement element, CancellationToken token)
    {
        Logger.Verbose?.Write("Begin row execution.");
        // ExecutingTable is null when no DOM table was found, or after EndTableExecutionAsync has
        // run.
        if (ExecutingTable is not { } tableNodeElement)
        {
            Logger.Verbose?.Write("Table invalid.");
            return false;
        }

        Logger.Verbose?.Write("Ensure empty row.");
        return await InitializeRow(token);
    }

    public async Task EndTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token)
    {
        // The subclass hook runs while ExecutingTable and the monitor scope are still set;
        // EndExecution runs only after they are cleared.
        await BeforeEndExecution(token);
        _tableElements = [];

        ExecutingTable = null;
        RequestsMonitorScope?.Dispose();
        RequestsMonitorScope = null;
        await EndExecution(token);
    }

    /// <summary>
    /// Prepares a row and refreshes _tableElements. Without new-row support the table is extracted
    /// once and reused for later rows. With it, each row marks the table, calls AddNewRow, and then
    /// re-extracts until the element count settles.
    /// </summary>
    private async Task<bool> InitializeRow(CancellationToken token)
    {
        var supportsNewRows = SupportsNewRows();
        if (supportsNewRows)
        {
            Logger.Verbose?.Write("Marking elements in table.");
            // ExecutingTable is non-null here because BeginRowExecutionAsync checks it before
            // calling this method.
            await JsRunnerService.MarkElement(ExecutingTable.Node, true);
            if (!await AddNewRow(token))
            {
                Logger.Verbose?.Write("Could not add a new row");
                return false;
            }

            token.ThrowIfCancellationRequested();
        }

        // Without new-row support, a non-empty earlier extraction is reused, so only the first row
        // pays for an extraction.
        if (!supportsNewRows && !_tableElements.IsNullOrEmpty())
        {
            return true;
        }

        var indicateData = new IndicateElementData { Node = ExecutingTable.Node };
        var extractRequest = new ExtractDOMRequest
        {
            IndicateData = indicateData,
            ExtractFrameworkTables = false,
            EnableCVElementDetection = false,
            EnableDOMRelationsAnchors = false,
            EnableTopLayerDetection = false
        };

        using (var tableSchema = await _domExtractorService.GetSchemaAsync(extractRequest, token))
        {
            // GetTableElements filters the schema inside the using block, before the schema is
            // disposed.
            _tableElements = GetTableElements(tableSchema);
        }

        if (!supportsNewRows)
        {
            // Succeeds only if the extraction found at least one element that passed the filter.
            return _tableElements.Any();
        }

        // Each attempt waits on requests and then compares a fresh extraction with the stored
        // count; the attempts are repeated through Retry with the constants above.
        var result = await Retry<bool>.DoAsync(async () =>
        {
            await RequestsMonitorScope.WaitForRequests(token, -1);

            var stopwatch = Stopwatch.StartNew();
            using var schema = await _domExtractorService.GetSchemaAsync(extractRequest, token);
            var elements = schema.GetElements()
                                 .Where(e =>
                                 {
                                     return e.RawElement is DOMRawUiNodeElement el
                                            && el.DOMElement?.FrameworkElementProperties is null;
                                 }).ToArray();

            // Example: the previous pass found 40 elements and the added row brings the count to
            // 48. The counts differ, so the 48 are stored and this attempt fails unless it ran
            // past 1000 ms. A next pass that also finds 48 returns true.
            if (elements.Length != _tableElements.Count())
            {
                // We keep trying until we get stable frameworkElements
                Logger.Verbose?.Write("Elements not stabilized.");
                _tableElements = elements;
                return stopwatch.ElapsedMilliseconds > EXTRACTION_TIME_LIMIT_MS;
            }

            Logger.Verbose?.Write("Elements stabilized.");
            return true;
        }, 0, RETRY_COUNT, DELAY_BETWEEN_RETRIES_MS, false);

        Logger.Verbose?.Write($"Elements stabilized -> {_tableElements.Count()}.");
        return result;
    }

    /// <summary>
    /// The default appends a new row for each record; a subclass that returns false writes into
    /// existing rows matched by the SAP row attribute.
    /// </summary>
    protected virtual bool SupportsNewRows()
    {
        return true;
    }

    protected virtual Task BeginExecution(CancellationToken token)
    {
        return Task.CompletedTask;
    }

    protected virtual Task EndExecution(CancellationToken token)
    {
        return Task.CompletedTask;
    }

    protected virtual Task BeforeEndExecution(CancellationToken token)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The default reports failure, so while SupportsNewRows returns true, every row fails unless
    /// this is overridden.
    /// </summary>
    protected virtual Task<bool> AddNewRow(CancellationToken token)
    {
        return Task.FromResult(false);
    }

    /// <summary>
    /// Keeps only DOM-backed elements that have no framework-element properties; InitializeRow's
    /// stabilization loop applies the same filter inline.
    /// </summary>
    protected virtual ISchemaElement[] GetTableElements(Schema schema)
    {
        return schema.GetElements().Where(e =>
        {
            return e.RawElement is DOMRawUiNodeElement el
                   && el.DOMElement?.FrameworkElementProperties is null;
        }).ToArray();
    }

    protected virtual Task UpdateTableCellElementIfNeeded(IExecutionContext context, CancellationToken token)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Keeps the elements that have a UI node, narrows them to the row, and returns CloneByKey of
    /// the first element whose RawKey equals rawKey. It returns null when there are no elements, no
    /// row match or no key match.
    /// </summary>
    private ISchemaElement? GetCellElement(IEnumerable<ISchemaElement>? elements, string rawKey, int rowNumber)
    {
        Logger.Verbose?.Write($"GetCellElementsAsync starts.  RawKey: {rawKey}, Row: {rowNumber}");

        var initArray =
            elements?.Where(e => e.TryGetRawUiNodeElement(out var element)
                                 && element.Node is not null).ToArray();

        if (initArray is null || initArray.Length == 0)
        {
            Logger.Verbose?.Write("No element was found. Empty initial array.");
            return null;
        }

        _rowElements = GetRowElements(initArray, rowNumber);
        Logger.Verbose?.Write($"Found {_rowElements.Length} elements for row {rowNumber}.");

        if (_rowElements.Length == 0)
        {
            Logger.Verbose?.Write("No element was found. Empty row elements array.");
            return null;
        }

        return _rowElements.FirstOrDefault(e => e.RawKey == rawKey)?.CloneByKey(rawKey);
    }

    private ISchemaElement[] GetRowElements(
        ISchemaElement[] elements,
        int rowNumber)
    {
        // A negative row disables filtering, and this path leaves _cachedRow unchanged.
        if (rowNumber < 0)
        {
            Logger.Verbose?.Write($"Row number is {rowNumber}. Returning all elements.");
            return elements;
        }

        // The row is rescanned only when it differs from the last one filtered. Example: for rows
        // 3, 3, 4, the first and third calls scan and the second reuses _rowElements.
        if (_cachedRow != rowNumber)
        {
            Logger.Verbose?.Write($"Cache not found. Searching for elements on {rowNumber}.");
            // The row is compared as its decimal string, so row 7 matches only an attribute value
            // of exactly "7".
            var rowStr = $"{rowNumber}";
            var rowElements = new List<ISchemaElement>();

            foreach (var x in elements)
            {
                if (x.TryGetRawUiNodeElement(out var element)
                    && element.Node is not null
                    && TryGetCellAttribute(element.Node, UiNodeAttribute.SAPWebCellRow, out var rowAttribute)
                    && rowStr == rowAttribute)
                {
                    Logger.Verbose?.Write($"Element found for row {rowNumber}. Identifier: {x.GetIdentifier()}");
                    rowElements.Add(x);
                }
            }

            Logger.Verbose?.Write($"{rowElements.Count} elements found for row {rowNumber}.");

            _rowElements = rowElements.ToArray();
            _cachedRow = rowNumber;
        }

        return _rowElements;
    }

    /// <summary>
    /// Walks from the node up through its parents until one has a non-blank value for the
    /// attribute, so an element inside a cell picks up that cell's row. The walk stops at a null
    /// parent or at a node that is its own parent. Driver errors are traced and make the method
    /// return false.
    /// </summary>
    private bool TryGetCellAttribute(
        IUiNodeX node,
        UiNodeAttribute attribute,
        out string result)
    {
        result = string.Empty;

        try
        {
            var current = node;
            while (current is not null)
            {
                result = DriverService.GetAttribute<string>(current, attribute);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    break;
                }

                var parent = DriverService.GetParent(current);
                if (parent == current)
                {
                    break;
                }

                current = parent;
            }
        }
        catch (Exception ex)
        {
            result = string.Empty;
            ex.Trace(TraceEventType.Error);
        }

        return !string.IsNullOrWhiteSpace(result);
    }

    /// <summary>
    /// Only a DOM raw node qualifies as the table; any other target gives null.
    /// </summary>
    private static DOMRawUiNodeElement? GetTableDOMRawElement(
        SchemaMatchingElement element)
    {
        if (element.TargetElement.TryGetRawUiNodeElement(out var target))
        {
            if (target is DOMRawUiNodeElement targetDOMElement)
            {
                return targetDOMElement;
            }
        }

        return null;
    }
}
