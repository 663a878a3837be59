namespace UiPath.TestManagementHub.Common.Services;

/// <summary>
/// Answers whether a project is deleted and whether access control is on for it.
/// </summary>
public interface IProjectStatusProvider
{
    ValueTask<bool> IsProjectDeleted(Guid projectId);

    ValueTask<bool> IsAuthorizationEnabled(Guid projectId);
}
