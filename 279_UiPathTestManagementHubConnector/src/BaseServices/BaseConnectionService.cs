/*
 * Stores connection entities through an EF Core context, maps them to DTOs and finds the tenant
 * that owns a connection token. It builds on BaseEntityService: creation, lookup and deletion go
 * through its entity helpers, and this class supplies the id predicate and a creation hook that
 * gives each new entity a token. Token lookups read the context's Connections set directly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Service;
using AutoMapper;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices
{
    public abstract class BaseConnectionService<TDbContext, TConnectionDto, TConnectionEntity, TCreateCommand>
        : BaseEntityService<TDbContext, TConnectionEntity, TConnectionDto, Guid>,
        IConnectionService<TConnectionDto, TCreateCommand>,
        ITokenCheckService
        where TCreateCommand : ICommand
        where TDbContext : DbContextBase, IConnectorDbContext<TConnectionEntity>
        where TConnectionEntity : class, IConnectionEntity, new()
    {
        protected override string ErrorMessageNotFound { get; } = ErrorCodes.NotFound_ConnectorConnection;

        protected BaseConnectionService(
            IDbContextProvider<TDbContext> dbContextProvider,
            IServiceUtilities serviceUtilities
          ) : base(dbContextProvider, serviceUtilities)
        {
        }

        /// <summary>
        /// Returned as an expression tree rather than a delegate, so a LINQ provider such as EF
        /// Core can translate the id match into the query.
        /// </summary>
        protected override Expression<Func<TConnectionEntity, bool>> GetEntityIdPredicate(Guid id)
        {
            return entity => entity.Id == id;
        }

        public async Task<TConnectionDto> CreateAsync(TCreateCommand createConnection)
        {
            var entity = await CreateEntityAsync(createConnection);
            return _mapper.Map<TConnectionDto>(entity);
        }

        /// <summary>
        /// A caller-supplied token is kept. A null or empty one is replaced by a new Guid string,
        /// so a created connection always has a token for GetTenantForTokenAsync to match.
        /// </summary>
        protected override Task OnBeforeCreate(TConnectionEntity entity, ICommand command)
        {
            entity.Token = string.IsNullOrEmpty(entity.Token) ? Guid.NewGuid().ToString() : entity.Token;
            return Task.CompletedTask;
        }

        public Task DeleteAsync(Guid id) => DeleteEntityAsync(null, id, true);

        public async Task<TConnectionDto> GetByIdAsync(Guid id)
        {
            var connectorConnection = await this.FindEntityByIdAsync(id, true);
            return MapToDto(connectorConnection);
        }

        /// <summary>
        /// The cast to Guid? makes an unknown token return null instead of Guid.Empty.
        /// SingleOrDefaultAsync throws if two connections share the same token.
        /// </summary>
        public async Task<Guid?> GetTenantForTokenAsync(string token)
        {            
            return await this.GetDbContext().Connections
                .Where(c => c.Token == token)
                .Select(c => (Guid?)c.TenantId)
                .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
        }
    }
}
