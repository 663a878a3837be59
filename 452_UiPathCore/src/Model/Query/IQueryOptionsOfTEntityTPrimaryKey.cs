/*
 * OData query options applied to DTO queries. The contract offers separate count and list paths,
 * application with ignorable options, and access to order-by and expand information.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using System.Web.OData.Query;

namespace UiPath.Core.Model.Query
{
    public interface IQueryOptions<TEntity, TPrimaryKey> where TEntity : EntityDto<TPrimaryKey>
    {
        IQueryable<TEntity> GetCountQuery(IQueryable<TEntity> query);
        int GetCount(IQueryable<TEntity> query);
        
        /// <summary>
        /// A null ensureStableOrdering leaves the choice to the implementation, whereas the second
        /// ApplyTo overload defaults it to true.
        /// </summary>
        List<TEntity> GetList(IQueryable<TEntity> query, bool? ensureStableOrdering = null);
        IQueryable<TEntity> GetListQuery(IQueryable<TEntity> query, bool? ensureStableOrdering = null);

        IQueryable<TEntity> ApplyTo(IQueryable<TEntity> query, bool stripExpand = false);
        IQueryable<TEntity> ApplyTo(IQueryable<TEntity> query, AllowedQueryOptions ignoredQueryOptions, bool ensureStableOrdering = true);

        bool HasOrderByQueryOption();
        string[] GetExpandProperties();
    }
}
