/*
 * Handles project opening for the .NET Framework data service by ignoring the entity container and
 * assembly paths and always reporting success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.DataService.Core.Models;
using UiPath.Studio.Plugin.Workflow.Shared.DataService;

namespace UiPath.Studio.Plugin.Workflow.NetFramework.DataService
{
    internal sealed class DataServiceProjectEndpoint : IDataServiceProjectEndpoint
    {
        public Task<bool> OnProjectOpened(EntitiesContainer entityDataServiceContainer, IEnumerable<string> assemblyPaths)
        {
            // An already completed task, so awaiting callers continue at once.
            return Task.FromResult(true);
        }
    }
}
