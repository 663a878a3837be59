/*
 * Execution input: schema matching, permission to paste all rows, target row.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    internal record ExecuteRequest(SchemaMatching SchemaMatching, bool CanPasteAllRows, int RowToExecute);
}
