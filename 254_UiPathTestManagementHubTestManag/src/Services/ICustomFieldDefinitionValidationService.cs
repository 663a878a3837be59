/*
 * Declares one asynchronous name check scoped by project id and ObjectType; it returns a bare
 * Task, so it reports only by completing or faulting.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface ICustomFieldDefinitionValidationService
    {
        Task NameShouldBeUniqueAsync(Guid projectId, ObjectType objectType, string newName);
    }
}
