/*
 * Manages the settings record for each project: lookup by project id, creation with defaults,
 * update, deletion that tolerates a missing record, and generation of sequential object keys.
 * Create, update and delete go through the base class entity helpers, and the overridden hooks
 * here fill in defaults before insert and publish created or deleted events afterwards. NewObjKey
 * opens a transactional unit of work, takes a per-project lock, then increments and saves the
 * stored sequence inside that lock. It completes the unit of work only after the lock call
 * returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class ProjectSettingsService : BaseEntityWithIdService<TestManagementDbContext, ProjectSettingsEntity, ProjectSettingsDto>, IProjectSettingsService
    {
        /// <summary>
        /// Joins the project prefix and the sequence number in keys built by NewObjKey; for
        /// example, prefix "AB" with sequence 7 gives "AB:7".
        /// </summary>
        public const string OBJKEY_SEPARATOR = ":";
        private readonly ISynchronizerFactory _synchronizerFactory;
        private readonly ApplicationConfiguration _applicationConfiguration;

        public ProjectSettingsService(IDbContextProvider<TestManagementDbContext> dbContextProvider
                                      , IServiceUtilities<ProjectSettingsService> serviceUtilities
                                      , IOptions<ApplicationConfiguration> applicationCofiguration
                                      , ISynchronizerFactory synchronizerFactory
        ) : base(dbContextProvider, serviceUtilities)
        {
            this._synchronizerFactory = synchronizerFactory;
            // The options wrapper is unwrapped once here, and a null wrapper fails at construction
            // with ArgumentNullException.
            this._applicationConfiguration = (applicationCofiguration ?? throw new ArgumentNullException(nameof(applicationCofiguration))).Value;
        }

        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_ProjectSettings;

        /// <summary>
        /// OnBeforeCreate writes this value into MaxNumberOfTestSteps on every new settings record.
        /// </summary>
        public static int GetDefaultMaxNumberOfTestSteps()
        {
            return 250;
        }


        /// <summary>
        /// SingleOrDefaultAsync throws if more than one row has the project id, and the check below
        /// throws CustomNotFoundException with the projectId when none does, so a successful call
        /// always returns a mapped DTO.
        /// </summary>
        public async Task<ProjectSettingsDto> GetForProjectIdAsync(Guid projectId)
        {
            var projectSetting = await GetQueryable()
                    .SingleOrDefaultAsync(ps => ps.ProjectId == projectId, CancellationToken);

            if (projectSetting == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_ProjectSettings, new System.Collections.Generic.KeyValuePair<string, object>("projectId", projectId));
            }

            return _mapper.Map<ProjectSettingsDto>(projectSetting);
        }


        public async Task<ProjectSettingsDto> CreateProjectSetting(CreateProjectSettings command)
        {
            var entity = await CreateEntityAsync(command);

            return MapToDto(entity);
        }

        public async Task UpdateProjectSettingsAsync(UpdateProjectSetting updateProjectSettings)
        {
            var projectSettingsDto = await GetForProjectIdAsync(updateProjectSettings.ProjectId);

            if (projectSettingsDto == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_ProjectSettings, new System.Collections.Generic.KeyValuePair<string, object>("projectId", updateProjectSettings.ProjectId));
            }

            // The update is keyed by the settings row id taken from the looked-up DTO, not by the
            // project id carried in the command.
            await UpdateEntityAsync(updateProjectSettings, projectSettingsDto.Id);
        }

        /// <summary>
        /// The lock name includes the project id, so concurrent callers for the same project take
        /// turns around the read, increment and save, and each gets a different number; callers for
        /// different projects do not contend.
        /// </summary>
        public async Task<string> NewObjKey(Guid projectId)
        {
            using var uow = CreateTransactionUow();

            var string_Objkey = await (_synchronizerFactory.GetSynchronizer($"ProjectSettingsService_{projectId.ToString()}")
                                       .LockAsync(async (ct) =>
                                       {
                                           var projectSetting = await GetForProjectIdAsync(projectId);

                                           if (projectSetting == null)
                                           {
                                               throw new CustomNotFoundException(ErrorCodes.NotFound_ProjectSettings, new System.Collections.Generic.KeyValuePair<string, object>("projectId", projectId));
                                           }

                                           // The entity is queried again so the increment is made
                                           // on the entity rather than on the mapped DTO, which
                                           // only supplies the prefix.
                                           var entity = await GetQueryable().SingleAsync(ps => ps.ProjectId == projectId, ct);
                                           entity.ObjectKeySequence++;

                                           // Saving before the lambda returns means the next lock
                                           // holder reads the already incremented value; a stored
                                           // sequence of 41 becomes 42 and yields prefix:42.
                                           await uow.SaveChangesAsync(CancellationToken);

                                           var nr = entity.ObjectKeySequence;

                                           return $"{projectSetting.ProjectPrefix}{OBJKEY_SEPARATOR}{nr}";
                                       },
                                       10 * 1000,
                                       CancellationToken));

            // An exception inside the locked lambda skips this call, and the using declaration
            // then disposes the unit of work without completing it.
            await uow.CompleteAsync(CancellationToken);
            return string_Objkey;
        }

        public async Task DeleteProjectSettings(Guid projectId, Guid correlationId)
        {
            // A missing row returns quietly, so repeated deletes for the same project are
            // harmless.
            var entityToBeDeleted = await GetQueryable().SingleOrDefaultAsync(ps => ps.ProjectId == projectId, CancellationToken);

            if (entityToBeDeleted == null)
            {
                //this also means that the entity was already deleted
                return;
            }

            // The correlation id travels on the command so OnAfterDelete can copy it onto the
            // ProjectSettingsDeleted event.
            var deleteCommand = new DeleteProjectSettings { Id = entityToBeDeleted.Id, ProjectId = entityToBeDeleted.ProjectId, CorrelationId = correlationId };

            await DeleteEntityAsync(deleteCommand, entityToBeDeleted.Id);
        }

        /// <summary>
        /// Runs after the base class deletes the entity and announces the deletion with the
        /// command's correlation id.
        /// </summary>
        protected override Task OnAfterDelete(ProjectSettingsEntity entity, ICommand command)
        {
            return PublishAsync(new ProjectSettingsDeleted { CorrelationId = command.CorrelationId, Id = entity.Id, ProjectId = entity.ProjectId });
        }

        /// <summary>
        /// Publishes directly on the service bus, unlike the delete hook, which goes through
        /// PublishAsync.
        /// </summary>
        protected override async Task OnAfterCreate(ProjectSettingsEntity entity, ICommand command)
        {
            await _simpleServiceBus.Publish(new ProjectSettingsCreated { CorrelationId = command.CorrelationId, Id = entity.Id, ProjectId = entity.ProjectId });
        }

        protected override Task OnBeforeCreate(ProjectSettingsEntity entity, ICommand command)
        {
            // The cast assumes the create path always passes CreateProjectSettings; any other
            // command type throws InvalidCastException here.
            var createCommand = (CreateProjectSettings)command;

            entity.MaxNumberOfTestSteps = GetDefaultMaxNumberOfTestSteps();
            entity.ProjectPrefix = createCommand.ProjectPrefix;
            // New projects take their time zone from application configuration rather than from
            // the command.
            entity.ProjectTimeZone = _applicationConfiguration.DefaultProjectTimeZone;

            return Task.CompletedTask;
        }
    }
}
