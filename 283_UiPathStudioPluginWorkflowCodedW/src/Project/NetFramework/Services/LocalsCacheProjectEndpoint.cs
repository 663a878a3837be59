/*
 * Fulfils the locals-cache endpoint without keeping a cache: clearing and updating complete with a
 * new Void, and lookups never find a value.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    [ExcludeFromCodeCoverage]
    public class LocalsCacheProjectEndpoint : OneWayProjectEndpointBase, ILocalsCacheProjectEndpoint
    {
        public async Task<Void> ClearCache()
        {
            return new Void();
        }

        /// <summary>
        /// The variables list is not stored, so a later TryGetValue for the same file still returns
        /// false.
        /// </summary>
        public async Task<Void> UpdateLocalCache(string filePath, List<VariableDescription> variablesCache)
        {
            return new Void();
        }

        /// <summary>
        /// Follows the Try pattern: result is set to null and false is returned for every
        /// expression and path.
        /// </summary>
        public bool TryGetValue(string expression, string filePath, out string? result)
        {
            result = null;
            return false;
        }
    }
}
