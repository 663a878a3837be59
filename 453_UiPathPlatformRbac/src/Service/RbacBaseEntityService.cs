/*
 * Generic base for services that read one entity type from RbacDbContext and map it to a DTO with
 * AutoMapper. It takes its cancellation token from the shared IRbacContext.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.Persistance;

namespace UiPath.Platform.Rbac.Service;

public abstract class RbacBaseEntityService<TEntity, TDto> where TEntity : BaseEntity
{
    protected readonly RbacDbContext _dbContext;
    protected readonly IMapper _mapper;
    protected readonly IRbacContext _rbacContext;

    protected RbacBaseEntityService(IRbacContext rbacContext, RbacDbContext dbContext, IMapper mapper)
    {
        _rbacContext = rbacContext;
        _dbContext = dbContext;
        _mapper = mapper;
    }

    /// <summary>
    /// The token is read on every access, so it reflects the context's current token.
    /// </summary>
    protected CancellationToken CancellationToken => _rbacContext.CancellationToken;

    protected TDto MapToDto(TEntity entity)
        => _mapper.Map<TDto>(entity);

    /// <summary>
    /// Subclasses can override this to add filters that every query built on it will inherit.
    /// </summary>
    protected virtual IQueryable<TEntity> GetQueryable()
        => _dbContext.Set<TEntity>().AsQueryable();
}
