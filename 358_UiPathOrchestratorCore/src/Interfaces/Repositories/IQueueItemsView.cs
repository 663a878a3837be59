/*
 * Exposes queue item view rows as a composable LINQ query.
 */
using System.Linq;

using UiPath.Orchestrator.Core.Model.Queues;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories;

public interface IQueueItemsView
{
    IQueryable<UiQueueItemView> GetAll();
}
