using System;
using System.Linq.Expressions;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Abstract
{
    /// <summary>
    /// Represents an entity that can have a composite key that is actually 
    /// a mix between an (actual) pk-fk relationship and a pk-pk join
    /// </summary>
    /// <remarks>
    /// Example: The <see cref="Entities.EntityWithDataProperty.ProjectId"/> is actually an fk, but 
    /// it was marked as a pk because we wanted to use the fk in queries in other tests. In this case the key would be Id, ProjectId
    /// </remarks>
    /// <typeparam name="TEntity"></typeparam>
    public interface ILogicCompositeKey<TEntity>
    {
        /// <summary>
        /// Returns a predicate that matches an entity by its full logical key, including the key
        /// part that is really a foreign key.
        /// </summary>
        public Expression<Func<TEntity, bool>> GetLogicPredicate();
    }
}
