/*
 * Specializes the generic entity service for entities keyed by a Guid Id, supplying the predicate
 * the base class requests through GetEntityIdPredicate.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public abstract class BaseEntityWithIdService<TContext, TEntity, TDto> : BaseEntityService<TContext, TEntity, TDto, Guid>
    where TEntity : BaseGuidEntity, new()
    where TContext : DbContext
{
    protected BaseEntityWithIdService(
        IDbContextProvider<TContext> dbContextProvider,
        IServiceUtilities serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {
    }

    protected override Expression<Func<TEntity, bool>> GetEntityIdPredicate(Guid id)
    {
        // create a parameter `x =>`
        var parameter = Expression.Parameter(typeof(TEntity), "entity");

        // create an expression `x => x.id == id`
        var param = Expression.Property(parameter, typeof(BaseGuidEntity).GetProperty(nameof(BaseGuidEntity.Id))!);
        // Id is looked up on BaseGuidEntity, which the TEntity constraint guarantees is present.
        // Expression.Constant embeds the id as a fixed value rather than a captured variable.
        var body = Expression.Equal(param, Expression.Constant(id));

        // create the final expression
        var predicate = Expression.Lambda<Func<TEntity, bool>>(body, parameter);

        return predicate;
    }
}
