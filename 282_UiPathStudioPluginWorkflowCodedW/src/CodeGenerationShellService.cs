/*
 * Forwards code-generation requests to an ICodeGenerationProjectEndpoint by handing each call to
 * the inherited RemoteExecute, which is built from the process controller given to the
 * constructor.
 */
using System.Threading;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows
{
    public class CodeGenerationShellService : OneWayShellEndpointBase<ICodeGenerationProjectEndpoint>, ICodeGenerationServiceShellService
    {
        public CodeGenerationShellService(IProjectProcessController processController) : base(processController)
        {
        }

        public async Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default)
        {
            // The cancellation token is passed inside the remote GenerateCode call, not to
            // RemoteExecute, which receives only the lambda and the method name.
            await RemoteExecute(s => s.GenerateCode(options, cancellationToken), nameof(GenerateCode));
        }

    }
}
