/*
 * Hooks around packing a project: an asynchronous step before packing, given the project model,
 * publish settings and dependencies, and a synchronous step after packing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project
{
    public interface IPackagerHelperService
    {
        Task PerformPrePackOperationsAsync(
            IWorkflowProjectModel projectModel,
            IPublishSettings settings,
            IEnumerable<string> dependencies);

        void PerformPostPackOperations();
    }
}
