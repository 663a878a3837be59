using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.WebAPI.Filters
{
    /// <summary>
    /// Appends to an operation's description the policies that its UiAuthorize attributes (on the
    /// action and its controller) demand, so the documentation tells which permission a call needs.
    /// </summary>
    public class SwaggerPermissionsEnhancerFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (context.ApiDescription.ActionDescriptor is not ControllerActionDescriptor action)
            {
                return;
            }

            var policies = action.MethodInfo.GetCustomAttributes<UiAuthorizeAttribute>(true)
                .Concat(action.ControllerTypeInfo.GetCustomAttributes<UiAuthorizeAttribute>(true))
                .SelectMany(attribute => attribute.Policies ?? new List<string>())
                .Distinct()
                .ToList();
            if (policies.Count == 0)
            {
                return;
            }

            var permissions = $"Required permissions: {string.Join(", ", policies)}.";
            operation.Description = string.IsNullOrWhiteSpace(operation.Description)
                ? permissions
                : $"{operation.Description}\n\n{permissions}";
        }
    }
}
