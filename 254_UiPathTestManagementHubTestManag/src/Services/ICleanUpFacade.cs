/*
 * Contract for cleaning up objects by id, either one or many.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ICleanUpFacade
{
    Task CleanUpAsync(Guid objectId);
    
    Task CleanUpAsync(IEnumerable<Guid> objectIds);
}
