using System.Data.Entity;
using Abp.Events.Bus.Entities;
using Abp.Runtime.Session;

namespace UiPath.Orchestrator.DataAccess.Common.Abstractions
{
    /// <summary>
    /// The context a bulk SQL operation runs on: its database (connection, transaction, raw SQL),
    /// the session that stamps deleter users, and the raising of entity change events for the rows
    /// that the statement touched.
    /// </summary>
    public interface IBulkOperationContext
    {
        Database Database { get; }

        IAbpSession AbpSession { get; }

        void TriggerEntityChangeEvents(EntityChangeReport changeReport);
    }
}
