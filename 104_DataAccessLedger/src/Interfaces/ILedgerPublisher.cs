/*
 * Publisher component with configuration and start/stop; PublishAsync sends one LedgerMessage and
 * reports Success or Fail.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerPublisher : ILedgerComponent, ILedgerExecutor, IComponentConfig, ILedgerPublisherConfiguration
    {
        Task<LedgerTaskStatus> PublishAsync(LedgerMessage message);
    }
}
