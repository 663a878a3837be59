using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Interfaces;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// Asks the governance client once per account and product, and again after the entry is
    /// invalidated.
    /// </summary>
    public class GovernanceCache : IGovernanceCache, ISingletonDependency
    {
        private readonly ConcurrentDictionary<(string AccountId, string ProductName), bool> _enabled = new();
        private readonly IGovernanceClient _governanceClient;

        public GovernanceCache(IGovernanceClient governanceClient)
        {
            _governanceClient = governanceClient;
        }

        public async Task<bool> IsEnabledAsync(string accountId, string productName, CancellationToken ctx = default)
        {
            if (_enabled.TryGetValue((accountId, productName), out var enabled))
            {
                return enabled;
            }

            enabled = await _governanceClient.IsEnabledAsync(accountId, productName, ctx);
            _enabled[(accountId, productName)] = enabled;
            return enabled;
        }

        public Task InvalidateAsync(string accountId, string productName)
        {
            _enabled.TryRemove((accountId, productName), out _);
            return Task.CompletedTask;
        }
    }
}
