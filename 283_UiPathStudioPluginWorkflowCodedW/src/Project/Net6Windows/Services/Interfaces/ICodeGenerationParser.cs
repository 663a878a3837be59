/*
 * Turns a code generation parse request into code changes asynchronously. The token defaults to
 * CancellationToken.None, so callers may omit it.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces
{
    public interface ICodeGenerationParser
    {
        Task<CodeGenerationChanges> ParseCodeChanges(CodeGenerationParseRequestData request, CancellationToken cancellationToken = default);
    }
}
