/*
 * Start and stop for a component, each cancellable and each reporting Success or Fail.
 */
using DataAccess.Ledger.Common;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerExecutor
    {
        Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken);

        Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken);
    }
}
