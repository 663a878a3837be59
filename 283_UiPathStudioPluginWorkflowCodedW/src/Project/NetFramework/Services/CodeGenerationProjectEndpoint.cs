/*
 * Provides a code-generation endpoint that does no work: GenerateCode ignores its options and
 * cancellation token and returns an already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeGenerationProjectEndpoint : ICodeGenerationProjectEndpoint
    {
        public Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default)
        {
            // Callers can still await the result, which is already finished, so no cancellation
            // can be observed.
            return Task.CompletedTask;
        }
    }
}
