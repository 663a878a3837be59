using System;
using System.Threading.Tasks;
using UiPath.Shared.Contracts;

namespace UiPath.DU.Integration.Orchestrator
{
    /// <summary>
    /// Access to the platform's services on behalf of the running job, through the robot: tokens
    /// come from the executor's access provider, and every service is reached through the server
    /// that the robot is connected to.
    /// </summary>
    internal class RuntimeContractAccessProvider : IAccessProvider
    {
        private readonly RuntimeContract _runtimeContract;

        public RuntimeContractAccessProvider(RuntimeContract runtimeContract)
        {
            _runtimeContract = runtimeContract ?? throw new ArgumentNullException(nameof(runtimeContract));
        }

        public Task<string> GetServiceUrlAsync(string scope) =>
            Task.FromResult(_runtimeContract.WorkflowRuntime?.OrchestratorSettings?.ConfigurationUrl);

        public Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false)
        {
            var accessProvider = _runtimeContract.ExecutorRuntime?.AccessProvider
                ?? throw new InvalidOperationException("The robot offers no access provider.");
            return accessProvider.GetAccessToken(scope, requestRefreshToken);
        }
    }
}
