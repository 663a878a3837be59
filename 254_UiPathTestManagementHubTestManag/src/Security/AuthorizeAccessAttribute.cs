/*
 * Attaches AuthorizeAccessFilter to a controller or action, passing the object type and the route
 * key that the filter checks.
 */
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeAccessAttribute:TypeFilterAttribute
{
    public AuthorizeAccessAttribute(ObjectType objectType, string objKey):base(typeof(AuthorizeAccessFilter))
    {
        Arguments = new object[] { objectType, objKey };
    }
}
