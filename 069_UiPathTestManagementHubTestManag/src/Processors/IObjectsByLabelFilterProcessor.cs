using System;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Processors;

/// <summary>
/// An abstraction for iterating through each object and applying the filter.
/// </summary>
/// <typeparam name="TEntity"></typeparam>
public interface IObjectsByLabelFilterProcessor<TEntity>
{
    /// <summary>
    /// Narrows the input query for the given object and returns it, not a list.
    /// </summary>
    Task<IQueryable<TEntity>> FilterAsync(IQueryable<TEntity> input, Guid objectId);
}
