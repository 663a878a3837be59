/*
 * Object result that returns the given value as the response body, with status 403 Forbidden set
 * in its constructor.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace UiPath.IdentityServer.Web.Application.Authorization
{
    public class ForbidenObjectResult : ObjectResult
    {
        const int DefaultStatusCode = 403;

        public ForbidenObjectResult([ActionResultObjectValue] object value) : base(value)
        {
            StatusCode = DefaultStatusCode;

        }
    }
}
