/*
 * Declares the same table hooks as ITableStrategy without deriving from it, so neither interface
 * follows changes made to the other. Whole-table calls are keyed by the first column, row calls
 * report success as bool, and cells are looked up by row number.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

internal interface ITableExecutor
{
    Task BeginTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token);

    Task<SchemaMatchingElement> GetTableCellElementAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, int rowNumber, CancellationToken token);

    Task<bool> EndRowExecutionAsync(ExecuteSchemaRequest request, SchemaMatchingElement element, CancellationToken token);

    Task<bool> BeginRowExecutionAsync(SchemaMatchingElement element, CancellationToken token);

    Task EndTableExecutionAsync(SchemaMatchingElement firstColumn, CancellationToken token);

    Task UpdateTableCellElementIfNeededAsync(IExecutionContext context, CancellationToken token);
}
