/*
 * Per-table hooks for filling table rows. Whole-table begin and end calls are keyed by the first
 * column, and per-row begin and end calls report success as bool. A cell's element is looked up by
 * row number, and the cell element can be updated from the execution context.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

internal interface ITableStrategy
{
    Task BeginTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token);

    Task<bool> BeginRowExecutionAsync(SchemaMatchingElement element, CancellationToken token);

    Task<SchemaMatchingElement> GetTableCellElementAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, int rowNumber, CancellationToken token);

    Task<bool> EndRowExecutionAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, CancellationToken token);

    Task EndTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token);

    Task UpdateTableCellElementIfNeededAsync(IExecutionContext context, CancellationToken token);
}
