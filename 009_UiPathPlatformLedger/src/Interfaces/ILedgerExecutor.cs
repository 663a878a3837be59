/*
 * Start and stop contract for ledger components. Each call takes a cancellation token and reports
 * a LedgerTaskStatus.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerExecutor
    {
        Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken);
        Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken);
    }
}
