using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Interfaces
{
    /// <summary>
    /// Publishing contract; both overloads report status instead of throwing on send failure.
    /// </summary>
    public partial interface ILedgerPublisher: ILedgerComponent
    {
        /// <summary>
        /// Publish a single message asynchronously
        /// </summary>
        /// <returns>The status of the operation</returns>
        Task<LedgerTaskStatus> PublishAsync(LedgerMessage message);
        
        /// <summary>
        /// Publish a collection of messages asynchronously
        /// </summary>
        /// <returns>The status of the operation</returns>
        Task<LedgerTaskStatus> PublishAsync(IEnumerable<LedgerMessage> messages);
    }
}
