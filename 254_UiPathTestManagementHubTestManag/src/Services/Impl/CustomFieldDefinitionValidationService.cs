/*
 * Rejects a custom field definition name that is already used by another definition of the same
 * object type in the same project. A single AnyAsync query asks the database whether such a row
 * exists, and a match is raised as a validation exception rather than returned, so callers
 * continue only when nothing is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork(readOnly: true)]
    public class CustomFieldDefinitionValidationService : BaseEntityWithIdService<TestManagementDbContext, CustomFieldDefinitionEntity, CustomFieldDefinitionDto>, ICustomFieldDefinitionValidationService
    {
        public CustomFieldDefinitionValidationService(
            IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<CustomFieldDefinitionValidationService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
        }

        /// <summary>
        /// A clash needs project, object type and name all to match, so the same name under another
        /// object type or project passes.
        /// </summary>
        public async Task NameShouldBeUniqueAsync(Guid projectId, ObjectType objectType, string newName)
        {
            var existingProjectCheckListTemplates = await GetQueryable()
                .Where(c => c.ProjectId == projectId)
                .Where(c => (int)c.ObjectType == (int)objectType)
                .AnyAsync(c => c.Name == newName, CancellationToken);

            if (existingProjectCheckListTemplates)
            {
                // The single failure is keyed to the Name property, so the error is reported
                // against that field.
                throw new CustomValidationException(new List<ValidationFailure>
                {
                    new ValidationFailure(nameof(CustomFieldDefinitionEntity.Name), ErrorCodes.Validation_TestManagement_CustomField_Name_Must_be_Unique)
                });
            }
        }
    }
}
