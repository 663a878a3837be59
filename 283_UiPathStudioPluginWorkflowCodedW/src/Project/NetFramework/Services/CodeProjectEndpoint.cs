/*
 * Answers project-analysis requests with already-completed tasks that perform no analysis. The
 * class also derives from a two-way endpoint base typed on the code project shell endpoint.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Project.Client.Ipc.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeProjectEndpoint : TwoWayProjectEndpointBase<ICodeProjectShellEndpoint>, ICodeAnalyzeProjectEndpoint
    {
        /// <summary>
        /// Returns a completed task holding a new Void; since nothing is analyzed,
        /// CancelAnalyzeProject has nothing to stop.
        /// </summary>
        public Task<Void> AnalyzeProjectAsync()
        {
            return Task.FromResult(new Void());
        }

        public Task<Void> CancelAnalyzeProject()
        {
            return Task.FromResult(new Void());
        }
    }
}
