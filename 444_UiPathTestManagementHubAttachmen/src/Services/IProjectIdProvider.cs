/*
 * Resolves the owning project id for an object from its type and id.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Services;

public interface IProjectIdProvider
{
    Task<Guid> GetByObjectTypeAsync(ObjectType objectType, Guid objectId);
}
