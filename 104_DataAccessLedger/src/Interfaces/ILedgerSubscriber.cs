/*
 * Subscriber component; Subscribe sets the topics and the async callback that each received
 * message is passed to, which returns a bool.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerSubscriber : ILedgerComponent, ILedgerExecutor, IComponentConfig, ILedgerSubscriberConfiguration
    {
        void Subscribe(IEnumerable<LedgerTopic> topics, Func<LedgerMessage, Task<bool>> onMessagesReceived);
    }
}
