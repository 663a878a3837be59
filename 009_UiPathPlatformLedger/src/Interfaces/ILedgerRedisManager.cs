/*
 * Defines a Redis-backed ledger manager. A component sets Config, initializes the manager, and
 * then publishes messages or subscribes to topics, and each received message goes to the
 * OnMessageReceived callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerRedisManager
    {
        Task<LedgerTaskStatus> InitializeAsync();
        
        Task<LedgerTaskStatus> SubscribeAsync(IEnumerable<LedgerTopic> topics);
        
        Task<LedgerTaskStatus> PublishAync(LedgerMessage message);
        
        LedgerManagerRedisConfiguration Config { get; set; }
        
        Func<LedgerMessage, Task<bool>> OnMessageReceived { get; set; }
    }
}
