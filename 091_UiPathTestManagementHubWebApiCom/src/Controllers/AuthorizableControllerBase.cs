/*
 * Base class for API controllers. It holds a typed logger and works out the part of the current
 * request path that comes before the "/api" segment.
 */
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.WebApiCommon.Controllers
{
    public abstract class AuthorizableControllerBase<T> : ControllerBase
    {
        protected readonly ILogger<T> _logger;

        protected AuthorizableControllerBase(ILogger<T> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }
            
        protected string GetTestManagerRelativeUrl()
        {
            var currentUrl = new Uri(HttpContext.Request.GetDisplayUrl()).AbsolutePath ?? string.Empty;
            // Keeps the path up to the first "/api", ignoring case. For example, "/tm/api/tests"
            // gives "/tm". If "/api" is absent, IndexOf returns -1, Math.Max turns that into 0,
            // and the result is an empty string.
            return currentUrl.Substring(0, Math.Max(0, currentUrl.IndexOf("/api", StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
