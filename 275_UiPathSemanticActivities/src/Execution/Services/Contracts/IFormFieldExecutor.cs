/*
 * Runs one form field's execution from a context and options, returning its ExecutionResult; it is
 * cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

internal interface IFormFieldExecutor
{
    Task<ExecutionResult> ExecuteAsync(IExecutionContext context, IExecutionOptions options, CancellationToken token);
}
