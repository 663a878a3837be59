using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// Keeps the governance client's answers per account and product until a change is announced.
    /// </summary>
    public interface IGovernanceCache
    {
        Task<bool> IsEnabledAsync(string accountId, string productName, CancellationToken ctx = default);

        Task InvalidateAsync(string accountId, string productName);
    }
}
