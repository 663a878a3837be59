/*
 * Creates and updates tenant decommission job records through the generic entity service base, and
 * returns them mapped to DTOs. Each public operation runs inside Retry.IfThrowsAsync with the
 * inherited logger. Before an update is applied to the stored entity, the override adjusts the
 * incoming command. Status and retry count are not lowered, and execution timestamps the command
 * leaves unset keep their stored values.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Domain;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

// ReSharper disable MethodCanBeMadeStatic

namespace UiPath.TestManagementHub.TenantDecommission.Services
{
    [UnitOfWork(isTransactional: true)]
    public class TenantDecommissionJobService: BaseEntityWithIdService<TenantDecommissionDbContext, TenantDecommissionJobEntity, TenantDecommissionJobDto>,
        ITenantDecommissionJobService
    {
        public TenantDecommissionJobService(IDbContextProvider<TenantDecommissionDbContext> dbContextProvider,  IServiceUtilities<TenantDecommissionJobService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
        }

        public async Task<TenantDecommissionJobDto> CreateJobAsync(CreateTenantDecommissionJob createCommand)
        {
            // Creation and mapping both sit inside the retried delegate, so an exception from
            // either reruns the whole create-and-map step.
            var returnDto = await Retry.IfThrowsAsync(async () =>
            {
                var entity = await CreateEntityAsync(createCommand);
                return MapToDto(entity);
            },
                this._logger
            );
            return returnDto;
        }

        public async Task<TenantDecommissionJobDto> UpdateJobAsync(UpdateTenantDecommissionJob request)
        {
            var updatedJob = await Retry.IfThrowsAsync(async () =>
            {
                // The entity id is taken from the command itself, so the same object supplies both
                // the target and the new values.
                var updatedEntity = await UpdateEntityAsync(request, request.Id);
                return MapToDto(updatedEntity);
            },
                this._logger
            );
            return updatedJob;
        }

        protected override Task OnBeforeUpdateAndMap(TenantDecommissionJobEntity entity, ICommand command)
        {
            // Any command of another type is rejected here with InvalidDataException before any
            // field is touched.
            if (command is not UpdateTenantDecommissionJob cmd)
            {
                throw new InvalidDataException("Invalid UpdateTenantDecommissionJob command.");
            }

            // Clamps status so an update cannot move it backwards: if the stored status compares
            // higher than the command's, the stored value replaces it.
            if (cmd.Status < entity.Status)
            {
                cmd.Status = entity.Status;
            }

            // A null timestamp is treated as not provided, so the stored value is copied in rather
            // than clearing it.
            if (!cmd.ExecutionStarted.HasValue)
            {
                cmd.ExecutionStarted = entity.ExecutionStarted;
            }

            if (!cmd.ExecutionFinished.HasValue)
            {
                cmd.ExecutionFinished = entity.ExecutionFinished;
            }

            // Keeps the larger retry count: stored 3 and command 1 gives 3, while stored 1 and
            // command 3 keeps 3.
            if (entity.RetryCount > cmd.RetryCount)
            {
                cmd.RetryCount = entity.RetryCount;
            }

            return base.OnBeforeUpdate(entity, command);
        }
    }
}
