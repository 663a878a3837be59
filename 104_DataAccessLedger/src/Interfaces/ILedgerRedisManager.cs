/*
 * Manager contract over a Redis configuration: initialize, subscribe to topics and publish
 * messages, each reporting a LedgerTaskStatus; incoming messages go to the OnMessageReceived
 * callback, which returns a bool.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerRedisManager 
    {
        Task<LedgerTaskStatus> InitializeAsync();

        Task<LedgerTaskStatus> SubscribeAsync(IEnumerable <LedgerTopic> topics);

        Task<LedgerTaskStatus> PublishAync(LedgerMessage message);

        
        LedgerManagerRedisConfiguration Config { get; set; }
        Func<LedgerMessage, Task<bool>> OnMessageReceived { get; set; }
    }
}
