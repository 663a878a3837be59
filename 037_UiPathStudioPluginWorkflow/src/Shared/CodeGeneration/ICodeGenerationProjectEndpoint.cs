/*
 * A single cancellable asynchronous operation that generates code from the given
 * CodeGenerationOptions.
 */
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

public interface ICodeGenerationProjectEndpoint
{
    Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default);
}
