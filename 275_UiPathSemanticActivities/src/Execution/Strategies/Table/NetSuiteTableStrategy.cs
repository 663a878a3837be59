/*
 * Table strategy for NetSuite tables; every hook returns early unless the target's raw UI node
 * reports the NetSuite framework type. Before a table, it initializes the table through the JS
 * runner. For each cell, it initializes the column's cell, re-extracts the DOM schema, and looks
 * for an element with the same column name, with retries. After each row, it saves the row and
 * pauses for the callback while saving fails and the table still reports changes. The remaining
 * hooks do nothing.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Strategies.Table
{
    internal class NetSuiteTableStrategy : ITableStrategy
    {
        private const int RetryTimeoutMilliseconds = 500;
        private const int RetryCount = 5;
        private const int DelayBetweenRetriesMilliseconds = 100;

        private readonly ISemaJsRunnerService _semaJsRunnerService;
        private readonly IDOMExtractorService _domExtractorService;

        public NetSuiteTableStrategy(
            ISemaJsRunnerService semaJsRunnerService,
            IDOMExtractorService domExtractorService)
        {
            _semaJsRunnerService = semaJsRunnerService;
            _domExtractorService = domExtractorService;
        }

        public async Task BeginTableExecutionAsync(SchemaMatchingElement matching, CancellationToken token)
        {
            // Non-NetSuite targets are a no-op.
            if (!matching.TargetElement.TryGetRawUiNodeElement(out var asRawUiNodeElement) ||
                asRawUiNodeElement.FrameworkType != DOMFrameworkType.NetSuite)
            {
                return;
            }

            await _semaJsRunnerService.InitializeNetSuiteTable(asRawUiNodeElement.Node);
        }

        public async Task<SchemaMatchingElement> GetTableCellElementAsync(
            ExecuteSchemaRequest request,
            SchemaMatchingElement matching,
            int rowNumber,
            CancellationToken token)
        {
            // Null means this strategy supplies no cell; only NetSuite targets that are table
            // cells qualify.
            if (!matching.TargetElement.TryGetRawUiNodeElement(out var asRawUiNodeElement) ||
                asRawUiNodeElement.FrameworkType != DOMFrameworkType.NetSuite ||
                !(matching.TargetElement is SchemaElementCell))
            {
                return null;
            }

            // The column name is the only key used to find the cell again in the freshly extracted
            // schema.
            var columnName = matching.TargetElement.GetColumnName();
            if (string.IsNullOrWhiteSpace(columnName))
            {
                return null;
            }

            ISchemaElement element = null;

            // Each attempt returns true on cancellation or when a match is found, and false when
            // cell initialization fails or no element matches.
            await Retry<bool>.DoAsync(
                            async () =>
                            {
                                if (token.IsCancellationRequested)
                                {
                                    return true;
                                }

                                if (!await _semaJsRunnerService.InitializeNetSuiteTableCell(asRawUiNodeElement.Node, columnName))
                                {
                                    return false;
                                }

                                if (token.IsCancellationRequested)
                                {
                                    return true;
                                }

                                ISchemaElement[] elements;
                                var indicateData = new IndicateElementData
                                {
                                    Node = asRawUiNodeElement.Node,
                                    BrowserType = request.BrowserType,
                                };

                                // Extraction options are all turned off except the indicated node
                                // and browser type, since only the elements' column names are used
                                // below.
                                var schemaRequest = new ExtractDOMRequest
                                {
                                    IndicateData = indicateData,
                                    ExtractFrameworkTables = false,
                                    EnableCVElementDetection = false,
                                    EnableDOMRelationsAnchors = false,
                                    EnableTopLayerDetection = false
                                };

                                // Elements are copied into an array before the schema is disposed.
                                using (var schema = await _domExtractorService.GetSchemaAsync(schemaRequest, token))
                                {
                                    elements = schema.GetElements().ToArray();
                                }

                                if (token.IsCancellationRequested)
                                {
                                    return true;
                                }

                                // Case-insensitive comparison; the first matching element wins.
                                element = elements.FirstOrDefault(e => string.Equals(e.GetColumnName(), columnName, System.StringComparison.OrdinalIgnoreCase));
                                return element != null;
                            },
                            RetryTimeoutMilliseconds,
                            RetryCount,
                            DelayBetweenRetriesMilliseconds,
                            false);

            // Cancellation inside the lambda only ends an attempt early; here it surfaces as an
            // exception.
            token.ThrowIfCancellationRequested();

            if (element == null)
            {
                return null;
            }

            // Keeps the original score and source, and wraps the found element as a cell of the
            // original table.
            return new SchemaMatchingElement
            {
                Score = matching.Score,
                SourceElement = matching.SourceElement,
                TargetElement = SchemaElementCell.From(element, matching.TargetElement.GetTable())
            };
        }

        /// <summary>
        /// Returns false only for non-NetSuite targets; for NetSuite it returns true once the row
        /// saves or the table stops reporting changes.
        /// </summary>
        public async Task<bool> EndRowExecutionAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, CancellationToken token)
        {
            if (!element.TargetElement.TryGetRawUiNodeElement(out var asRawUiNodeElement) ||
                asRawUiNodeElement.FrameworkType != DOMFrameworkType.NetSuite)
            {
                return false;
            }

            while (true)
            {
                token.ThrowIfCancellationRequested();

                if (await _semaJsRunnerService.SaveNetSuiteTableRow(asRawUiNodeElement.Node))
                {
                    break;
                }

                token.ThrowIfCancellationRequested();
                // Example: the save fails, the callback pauses with SaveLineItemError, and after
                // resuming the save is retried only if the table still reports changes; otherwise
                // the loop ends.
                request.Callback.Pause(PauseReason.SaveLineItemError);

                await request.Callback.WaitForPauseAsync();
                token.ThrowIfCancellationRequested();

                if (!await _semaJsRunnerService.IsNetSuiteTableChanged(asRawUiNodeElement.Node))
                {
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Rows need no preparation, so this always reports success.
        /// </summary>
        public Task<bool> BeginRowExecutionAsync(SchemaMatchingElement element, CancellationToken token)
        {
            return Task.FromResult(true);
        }

        public Task EndTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public Task UpdateTableCellElementIfNeededAsync(IExecutionContext context, CancellationToken token)
        {
            return Task.CompletedTask;
        }
    }
}
