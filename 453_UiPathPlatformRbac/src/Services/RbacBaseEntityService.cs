using AutoMapper;

using Microsoft.EntityFrameworkCore;

using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Persistence;
using UiPath.Platform.Rbac.Services.Impl;

namespace UiPath.Platform.Rbac.Services
{
    /// <summary>
    /// Base class for all entity Services
    /// </summary>
    public abstract class RbacBaseEntityService<TEntity, TDto>
    where TEntity : BaseEntity
    {
        /// <summary>
        /// Constructor accepting required parameters
        /// </summary>
        /// <param name="rbacContext"></param>
        /// <param name="dbContext"></param>
        /// <param name="mapper"></param>
        protected RbacBaseEntityService(IRbacContext rbacContext, RbacDbContext dbContext, IMapper mapper)
        {
            // All three dependencies are stored as given; derived services read them through the
            // protected fields.
            _rbacContext = rbacContext;
            _dbContext = dbContext;
            _mapper = mapper;
        }

        /// <summary>
        /// The Rbac DB Context instance
        /// </summary>
        protected readonly RbacDbContext _dbContext;

        /// <summary>
        /// AutoMapper instance
        /// </summary>
        protected readonly IMapper _mapper;

        /// <summary>
        /// RbacContext instance
        /// </summary>
        protected readonly IRbacContext _rbacContext;

        /// <summary>
        /// Cancellation token
        /// </summary>
        protected CancellationToken CancellationToken => _rbacContext.CancellationToken;

        /// <summary>
        /// Shortcut method to perform the mapping
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected TDto MapToDto(TEntity entity)
        {
            // AutoMapper needs a configured TEntity to TDto map, otherwise this call fails at
            // runtime.
            return _mapper.Map<TDto>(entity);
        }

        /// <summary>
        /// Base virtual method to retrieve IQueryable into the db context
        /// </summary>
        /// <returns></returns>
        protected virtual IQueryable<TEntity> GetQueryable()
        {
            // Derived services can override this to add filters, such as tenant or soft-delete
            // conditions, to every query they build.
            return _dbContext.Set<TEntity>().AsQueryable();
        }
    }
}
