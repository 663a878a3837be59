/*
 * Runs table input for SAP WebGui tables and can append a row when the page offers an add-row
 * button. BeginExecution loads the WebGui table settings once and clears the cached add-row check.
 * BeforeEndExecution then appends a row if the check passes. Appending a row selects a row through
 * a configured cell selector and clicks the add button. It then waits for the old table node to go
 * stale and finds the table again by its id, replacing ExecutingTable.Node. Cells whose target
 * value is non-empty and differs from the source value are confirmed by clicking and pressing Down
 * arrow.
 */
namespace UiPath.Semantic.Activities.Frameworks.SAP.Execution;

using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Utils;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services;
using Task = System.Threading.Tasks.Task;

internal class SAPWebGuiTableExecution : SAPTableExecutionStrategy
{
    private readonly IExecutionActionService _executionActionService;
    public SAPWebGuiTableExecution(
        IDriverService driverService,
        IDOMExtractorService domExtractorService,
        IActivityActionService actionService,
        ISemaJsRunnerService jsRunnerService,
        ITaggedLoggerFactory loggerFactory,
        IDriverBrowserService driverBrowserService,
        IServerConfigurationService configurationService,
        IExecutionActionService executionActionService)
        : base(driverService, domExtractorService, actionService, jsRunnerService, loggerFactory, driverBrowserService, configurationService)
    {
        _executionActionService = executionActionService;
    }

    /// <summary>
    /// Caches the add-row check per execution; null means not yet computed.
    /// </summary>
    private bool? _canAddRow;
    protected override bool SupportsNewRows()
    {
        // The check needs a table id, a prefix derived from it, and a matching add-row button, in
        // that order; it is computed on first use and then reused.
        _canAddRow ??= TryGetTableId(ExecutingTable, out var tableId) &&
            TryGetTablePrefix(tableId, out var prefix) &&
            TryGetAddRowButton(ExecutingTable, prefix, out _);
        return _canAddRow.Value;
    }

    private SAPWebGuiTableConfig _tableConfig;
    protected override async Task BeginExecution(CancellationToken token)
    {
        // The configuration is fetched only on the first execution and kept afterwards.
        if (_tableConfig is null)
        {
            _tableConfig = (await ConfigurationService.GetAsync<SapConfiguration>(UiPath.Semantic
                    .Activities
                    .Enums
                    .ServerConfigurationKey
                    .SAPConfig, token))
                .WebGuiTableConfig;
        }
        // This reset is needed because the table may differ between executions, so the add-row
        // check must run again.
        _canAddRow = null;
    }

    protected override async Task BeforeEndExecution(CancellationToken token)
    {
        if (SupportsNewRows())
        {
            await AddNewRow(token);
        }
    }

    protected override async Task<bool> AddNewRow(CancellationToken token)
    {
        Logger.Verbose?.Write("Add new row start.");

        // The config is null when BeginExecution has not run.
        if (ExecutingTable is null || _tableConfig is null)
        {
            Logger.Verbose?.Write($"Unable to add new row. Config or Executing table is null. Table config is null = {_tableConfig is null}, ExecutionTable is null = {ExecutingTable is null}");
            return false;
        }

        if (!TryGetTableId(ExecutingTable, out var tableId))
        {
            Logger.Verbose?.Write("Unable to find table id.");
            return false;
        }

        if (!TryGetTablePrefix(tableId, out var tableIdPrefix))
        {
            Logger.Verbose?.Write("Unable to find table prefix.");
            return false;
        }

        Logger.Verbose?.Write($"Table id and prefix found. TableId = {tableId}, Prefix = {tableIdPrefix}.");

        IUiNodeX firstCell = null;
        // Tries each selection-cell selector in order and stops at the first match; if none
        // matches, the method fails before anything is clicked.
        foreach (var template in _tableConfig.SelectionCellSelectors)
        {
            token.ThrowIfCancellationRequested();

            firstCell = DriverService.FindFirstDescendant(ExecutingTable.Node, template, 0);
            if (firstCell is not null)
            {
                break;
            }
        }

        if (firstCell is null)
        {
            Logger.Verbose?.Write("Unable to find selection cell.");
            return false;
        }

        // The row is selected before the add-row button is clicked.
        await ActionService.ClickAsync(firstCell.GetClickData(), token);
        token.ThrowIfCancellationRequested();

        Logger.Verbose?.Write("Selected row.");

        // The frame parent is taken before the add click, because the refresh that follows
        // invalidates the old table node and the new table is searched from this parent.
        var parentNode = DriverService.GetFrameParent(ExecutingTable.Node);
        if (parentNode is null)
        {
            Logger.Verbose?.Write("Unable to find the table's frame parent.");
            return false;
        }

        if (!TryGetAddRowButton(ExecutingTable, tableIdPrefix, out var addRowButton))
        {
            Logger.Verbose?.Write("Unable to find the table's add row button.");
            return false;
        }

        Logger.Verbose?.Write("Add new row button found.");

        await ActionService.ClickAsync(addRowButton.GetClickData(), token);
        token.ThrowIfCancellationRequested();

        // Polls until the old table node is no longer valid, which signals the refresh. Returning
        // true on cancellation ends the wait, and the next line throws. The retry is told not to
        // throw when its tries run out, so the method goes on and attempts the lookup anyway.
        await Retry<bool>.DoAsync(async () =>
        {
            await Task.Delay(100, token);

            if (token.IsCancellationRequested)
            {
                return true;
            }

            return !DriverService.IsValid(ExecutingTable.Node);
        }, 1000, tryCount: 10, throwAfterMaxRetry: false);

        token.ThrowIfCancellationRequested();

        Logger.Verbose?.Write("Table refreshed.");

        // The table selector template is filled with the full table id, while the button templates
        // use only its prefix.
        var newTable = DriverService.FindFirstDescendant(parentNode, string.Format(_tableConfig.TableSelectorTemplate, tableId), 0);
        if (newTable is null)
        {
            Logger.Verbose?.Write("Unable to refresh the table's node.");
            return false;
        }

        // Replacing the node lets later cell operations work on the refreshed table.
        ExecutingTable.Node = newTable;

        Logger.Verbose?.Write("Add new row success.");

        return true;
    }

    protected override async Task UpdateTableCellElementIfNeeded(IExecutionContext context, CancellationToken token)
    {
        // Skips cells with a blank target value or a target value equal to the source value.
        if(string.IsNullOrWhiteSpace(context.Matching.TargetElement.Value) || 
            context.Matching.TargetElement.Value == context.Matching.SourceElement.Value)
        {
            return;
        }

        await _executionActionService.ClickAsync(context.TargetNode, context.InputMethod, token);
        token.ThrowIfCancellationRequested();
        // After clicking the cell, a Down arrow key press is sent through the execution context.
        await _executionActionService.TypeAsync(context, SpecialKey.DownArrow.ToKeyPress(), TypeOptions.None, token);
    }

    /// <summary>
    /// Every element of the schema is treated as a table element.
    /// </summary>
    protected override ISchemaElement[] GetTableElements(Schema schema) => schema.GetElements().ToArray();

    private bool TryGetAddRowButton(DOMRawUiNodeElement table, string tableIdPrefix, out IUiNodeX button)
    {
        button = null;
        if (_tableConfig is null || table is null)
        {
            Logger.Verbose?.Write($"Unable to add new row. Config or Executing table is null. Table config is null = {_tableConfig is null}, ExecutionTable is null = {table is null}");
            return false;
        }

        // Driver errors are traced and reported as false instead of propagating.
        try
        {
            var parent = DriverService.GetFrameParent(table.Node);
            if (parent is null)
            {
                Logger.Verbose?.Write("Unable to find the table's frame parent.");
                return false;
            }

            // The first template that finds a button wins; if none does, button stays null and
            // false is returned.
            foreach (var template in _tableConfig.CreateRowSelectorTemplates)
            {
                button = DriverService.FindFirstDescendant(parent, string.Format(template, tableIdPrefix), 0);

                if (button is not null)
                {
                    break;
                }
            }

            Logger.Verbose?.Write($"Add new row button found = {button is not null}");
            return button is not null;
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }

    bool TryGetTableId(DOMRawUiNodeElement table, out string tableId)
    {
        tableId = string.Empty;
        if (table is null)
        {
            return false;
        }

        try
        {
            // The table id is the node's SAP web id attribute; a blank value counts as not found.
            tableId = DriverService.GetAttribute<string>(table.Node, UiNodeAttribute.SAPWebId);
            return !string.IsNullOrWhiteSpace(tableId);
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }

    static bool TryGetTablePrefix(string tableId, out string prefix)
    {
        prefix = string.Empty;
        if (string.IsNullOrWhiteSpace(tableId))
        {
            return false;
        }

        var steps = tableId.Split('/');
        if (steps.Length == 0)
        {
            return false;
        }

        // Drops the last '/' segment, so "a/b/c" gives "a/b"; an id with no '/' gives an empty
        // prefix and false.
        prefix = string.Join("/", steps.Take(steps.Length - 1).ToArray());
        return !string.IsNullOrWhiteSpace(prefix);
    }
}
