/*
 * Key names in camelCase for a project id, an id and a project prefix.
 */
namespace UiPath.TestManagementHub.Common.Security;

public static class AuthorizationAttributes
{
    public const string ProjectId = "projectId";

    public const string Id = "id";

    public const string ProjectPrefix = "projectPrefix";
}
