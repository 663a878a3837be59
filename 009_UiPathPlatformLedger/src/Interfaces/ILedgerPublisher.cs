using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces
{
    /// <summary>
    /// Publishes one message and reports the outcome as a status.
    /// </summary>
    public partial interface ILedgerPublisher : ILedgerComponent, ILedgerExecutor, IComponentConfig, ILedgerPublisherConfiguration
    {
    }
}
