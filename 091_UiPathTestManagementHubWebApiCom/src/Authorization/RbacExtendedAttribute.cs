/*
 * Narrows RbacAttribute to this program's ObjectType enum. By default it targets projects keyed by
 * 'projectId', passes the enum name as a string and passes an empty array as the fourth argument.
 */
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Security;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

public class RbacExtendedAttribute : RbacAttribute
{
    public RbacExtendedAttribute(ObjectType objectType = ObjectType.Project, string resourceKeyName = "projectId", ResourceKeySource resourceKeySource = default, bool checkForAllRoles = false, params string[] roles)
        : base(objectType.ToString(), resourceKeyName, resourceKeySource,  new string[] { }, checkForAllRoles, roles)
    {
    }
}
