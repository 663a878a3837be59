/*
 * Gives callers read-only query access to the queue item view through the database context that
 * the provider supplies.
 */
using System.Data.Entity;
using System.Linq;
using Abp.Dependency;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Queues;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    public class QueueItemsView : IQueueItemsView, ITransientDependency

    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public QueueItemsView(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public IQueryable<UiQueueItemView> GetAll()
        {
            // AsNoTracking keeps returned rows out of the change tracker, so SaveChanges ignores
            // edits made to them.
            return _dbContextProvider.GetDbContext().QueueItemsView.AsNoTracking();
        }
    }
}
