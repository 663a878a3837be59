using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation;

/// <summary>
/// Code generation service from shell.
/// </summary>
public interface ICodeGenerationServiceShellService
{
    /// <summary>
    /// Sends code generation request to agent service.
    /// </summary>
    /// <param name="options">The options.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    Task GenerateCode(Models.CodeGenerationOptions options, CancellationToken cancellationToken = new CancellationToken());
}
