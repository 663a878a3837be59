/*
 * Service that records tenant decommission log entries through the shared entity-with-id base,
 * working against TenantDecommissionDbContext and returning TenantDecommissionLogDto results. The
 * log entity is the type the DbContext exposes as TenantDecommissionLog.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.Domain;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TenantDecommission.Services;

[UnitOfWork]
public class TenantDecommissionLogService : BaseEntityWithIdService<TenantDecommissionDbContext, TenantDecommissionLogEntity, TenantDecommissionLogDto>,
    ITenantDecommissionLogService
{
    public TenantDecommissionLogService(
        IDbContextProvider<TenantDecommissionDbContext> dbContextProvider,
        IServiceUtilities<TenantDecommissionLogService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {

    }


    public async Task<TenantDecommissionLogDto> CreateLogAsync(CreateTenantDecommissionLog createLog)
    {
        // Creation and mapping share one retry delegate, so each attempt repeats both steps.
        // Retry.IfThrowsAsync receives the inherited _logger, and the DTO comes from the attempt
        // that finishes without throwing.
        var returnDto = await Retry.IfThrowsAsync(async () =>
        {
            var entity = await CreateEntityAsync(createLog);

            return MapToDto(entity);
        }, _logger);

        return returnDto;
    }
}
