/*
 * Applies AuthorizeByProjectPrefixFilter and passes the roles as its single permissions array. The
 * filter's other constructor arguments come from dependency injection.
 */
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeByProjectPrefixAttribute : TypeFilterAttribute
{
    public AuthorizeByProjectPrefixAttribute(params string[] roles) : base(typeof(AuthorizeByProjectPrefixFilter))
    {
        Arguments = [roles];
    }
}
