/*
 * Execution outcome: success, full-schema scope, and multi-row scope.
 */
namespace UiPath.ClipboardAI.Services.Contracts
{
    internal record ExecuteResult(bool IsSuccess, bool IsFullSchemaExecution, bool IsMultiRowExecution);
}
