/*
 * Implements the design-build endpoint with methods that complete at once and do no work.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeDesignBuildProjectEndpoint : ICodeDesignBuildProjectEndpoint
    {
        /// <summary>
        /// Completes synchronously with an empty string, so callers receive no assembly path.
        /// </summary>
        public Task<string> GetDesignTimeAssembly()
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Completes at once with a new Void; nothing is loaded.
        /// </summary>
        public Task<Void> LoadDesignTimeAssembly()
        {
            return Task.FromResult(new Void());
        }
    }
}
