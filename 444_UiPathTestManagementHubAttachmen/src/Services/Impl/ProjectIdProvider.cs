using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

/// <summary>
/// Finds the project of the object that an attachment belongs to: through the object's own
/// service where it has one, else the project of the current request.
/// </summary>
public class ProjectIdProvider : IProjectIdProvider
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IContextPropertiesProvider _contextPropertiesProvider;

    public ProjectIdProvider(IServiceProvider serviceProvider, IContextPropertiesProvider contextPropertiesProvider)
    {
        _serviceProvider = serviceProvider;
        _contextPropertiesProvider = contextPropertiesProvider;
    }

    public async Task<Guid> GetByObjectTypeAsync(ObjectType objectType, Guid objectId)
    {
        switch (objectType)
        {
            case ObjectType.Project:
                return objectId;
            case ObjectType.TestCase:
                return (await Get<ITestCaseService>().GetByIdAsync(objectId)).ProjectId;
            case ObjectType.Requirement:
                return (await Get<IRequirementService>().GetByIdAsync(objectId)).ProjectId;
            case ObjectType.TestSet:
                return (await Get<ITestSetService>().GetByIdAsync(objectId)).ProjectId;
            case ObjectType.TestCaseLog:
                return await Get<ITestCaseLogService>().GetProjectIdAsync(objectId);
            case ObjectType.TestStepLog:
                return await Get<ITestStepLogService>().GetProjectIdAsync(objectId);
            default:
                return _contextPropertiesProvider.GetCurrentProjectId()
                    ?? throw new UnsupportedAttachmentObjectTypeException($"ObjectType: {objectType} has no project here.", new KeyValuePair<string, object>("objectType", objectType));
        }
    }

    private T Get<T>() where T : notnull => _serviceProvider.GetRequiredService<T>();
}
