using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// Asks the governance service whether governance is on for an account and product (registered
    /// by the automation ops module when governance is enabled).
    /// </summary>
    public interface IGovernanceClient
    {
        Task<bool> IsEnabledAsync(string accountId, string productName, CancellationToken ctx = default);
    }
}
