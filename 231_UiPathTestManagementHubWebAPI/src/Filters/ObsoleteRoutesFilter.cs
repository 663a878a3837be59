using System;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace UiPath.TestManagementHub.WebAPI.Filters
{
    /// <summary>
    /// Marks an operation deprecated when its action or its controller is [Obsolete], and puts the
    /// attribute's message in front of the description.
    /// </summary>
    public class ObsoleteRoutesFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (context.ApiDescription.ActionDescriptor is not ControllerActionDescriptor action)
            {
                return;
            }

            var obsolete = action.MethodInfo.GetCustomAttribute<ObsoleteAttribute>(true)
                ?? action.ControllerTypeInfo.GetCustomAttribute<ObsoleteAttribute>(true);
            if (obsolete == null)
            {
                return;
            }

            operation.Deprecated = true;
            if (!string.IsNullOrWhiteSpace(obsolete.Message))
            {
                operation.Description = string.IsNullOrWhiteSpace(operation.Description)
                    ? obsolete.Message
                    : $"{obsolete.Message} {operation.Description}";
            }
        }
    }
}
