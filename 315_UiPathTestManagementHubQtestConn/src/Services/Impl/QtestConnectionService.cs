/*
 * Finds qTest connections for a project by capability, and checks a connection's capabilities from
 * its token. Project lookups ask the connector capability service proxy for matching connection
 * ids, load those rows from the connector database context and map them to DTOs with the base
 * class mapper. Token checks first resolve the token to a connection id in the database, then ask
 * the same proxy about one capability of that connection. The database queries written here pass
 * the current operation context's cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl
{
    [UnitOfWork]
    public class QtestConnectionService : BaseConnectionService<QtestConnectorDbContext, QtestConnectionDto, QtestConnectionEntity, CreateQtestConnection>, IQtestConnectionService, ITokenCheckService
    {
        private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public QtestConnectionService(IDbContextProvider<QtestConnectorDbContext> dbContextProvider, IServiceUtilities<QtestConnectionService> serviceUtilities, IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy, IOperationContextAccessor operationContextAccessor)
            : base(dbContextProvider, serviceUtilities)
        {
            _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy;
            // Only the accessor is checked for null at construction; every query below reads its
            // cancellation token.
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        }

        public async Task<IEnumerable<QtestConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId)
        {
            // Only connections of connector type "qTest" in the given project that have the
            // Execution capability are returned.
            var executionConnectionIds = await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Execution, tmProjectId, "qTest");

            // Execution and defect lookups differ only in the capability asked for and share this
            // helper for loading and mapping.
            return await HandleCapableConnections(executionConnectionIds);
        }

        public async Task<IEnumerable<QtestConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId)
        {
            var defectConnectionIds = await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, "qTest");

            return await HandleCapableConnections(defectConnectionIds);
        }

        private async Task<IEnumerable<QtestConnectionDto>> HandleCapableConnections(IEnumerable<Guid> capableConnectionIds)
        {
            // An empty id list returns an empty result at once, so no database query is made.
            if (!capableConnectionIds.Any())
            {
                return Enumerable.Empty<QtestConnectionDto>();
            }

            // Ids with no matching row are dropped without error, so the result can hold fewer
            // items than there were ids, and its order follows the database rather than the id
            // list.
            var capableConnections = await GetQtestConnectionEntityByIdsAsync(capableConnectionIds);

            return _mapper.Map<IEnumerable<QtestConnectionDto>>(capableConnections);
        }

        private Task<List<QtestConnectionEntity>> GetQtestConnectionEntityByIdsAsync(IEnumerable<Guid> ids)
        {
            // Entity Framework Core translates the Contains call on the local id collection into
            // an IN condition in the query.
            return GetDbContext().Connections
				.Where(c => ids.Contains(c.Id))
				.ToListAsync(_operationContextAccessor.CancellationToken);
        }

        /// <summary>
        /// An unknown token gives false without calling the capability service; otherwise the
        /// answer comes from the Requirement capability of that connection.
        /// </summary>
        public async Task<bool> CheckRequirementCapabilityByTokenAsync(string token)
        {
            var connectionId = await GetConnectionIdByToken(token);
            // Null here means no connection has this token, so the capability service is never
            // asked about it.
            if (connectionId == null)
                return false;
            return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.Requirement);
        }

        public async Task<bool> CheckTestCaseCapabilityByTokenAsync(string token)
        {
            var connectionId = await GetConnectionIdByToken(token);
            if (connectionId == null)
                return false;

            // Test case sync is decided by the TestCase capability, not Execution.
            return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.TestCase);
        }

        private Task<Guid?> GetConnectionIdByToken(string token)
        {
            // The cast to Guid? makes a missing row come back as null rather than Guid.Empty. If
            // several rows share a token, the first match is used, unlike the single-row lookup at
            // the end of the class.
            return GetDbContext().Connections
                .Where(x => x.Token == token)
                .Select(x => (Guid?)x.Id)
                .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
        }

        public async Task<QtestConnectionDto> GetQtestConnectionAsync(Guid id)
        {
            // Tenant filtering is turned off only for this lookup, and the scope object is
            // disposed when the method returns.
            using var scopedContext = _operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled());
            try
            {
                return await base.GetByIdAsync(id);
            }
            catch (CustomNotFoundException)
            {
                // A missing id becomes null instead of an exception, so callers must check for
                // null.
                return null;
            }
        }

        public async Task<QtestConnectionEntity> GetQtestConnectionEntityByTokenAsync(string token, bool throwNotFound = true)
        {
            // SingleOrDefaultAsync throws InvalidOperationException when more than one connection
            // has the same token.
            var connection = await GetDbContext().Connections.SingleOrDefaultAsync(x => x.Token == token, _operationContextAccessor.CancellationToken);

            // When throwNotFound is false, a missing token returns null to the caller.
            if (connection == null && throwNotFound)
            {
                // The error carries the searched token under the key "value".
                throw new CustomNotFoundException(ErrorCodes.NotFound_QtestConnection_Token, new KeyValuePair<string, object>("value", token));
            }

            return connection;
        }
    }
}
