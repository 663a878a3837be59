/*
 * Exposes code generation as a one-way project endpoint and passes each request unchanged to the
 * injected code generation service.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeGenerationProjectEndpoint : OneWayProjectEndpointBase, ICodeGenerationProjectEndpoint
{
    private readonly ICodeGenerationService _codeGenerationService;

    public CodeGenerationProjectEndpoint(ICodeGenerationService codeGenerationService)
    {
        _codeGenerationService = codeGenerationService;
    }

    /// <summary>
    /// The service's task is returned directly, so its exceptions and cancellation reach the caller
    /// as they are.
    /// </summary>
    public Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default)
        => _codeGenerationService.GenerateCode(options, cancellationToken);
}
