/*
 * Attaches AuthorizeAdminOrOwnerFilter to a controller or action, passing the object type and the
 * route key that names the project.
 */
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeAdminOrOwnerAttribute : TypeFilterAttribute
{
    public AuthorizeAdminOrOwnerAttribute(ObjectType objectType, string objKey)
        : base(typeof(AuthorizeAdminOrOwnerFilter))
    {
        Arguments = new object[] { objectType, objKey };
    }
}
