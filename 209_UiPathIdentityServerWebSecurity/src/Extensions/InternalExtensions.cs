/*
 * Finds attributes of type T for an MVC controller action. Attributes on the method win, and
 * attributes on the controller class are used only when the method has none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace UiPath.IdentityServer.Web.Security.Extensions
{
    internal static class InternalExtensions
    {
        public static IEnumerable<T> GetCustomAttributes<T>(this ActionDescriptor actionDescriptor) where T : System.Attribute
        {
            if (!(actionDescriptor is ControllerActionDescriptor controllerActionDescriptor))
            {
                // Other descriptors, such as those without a controller, return no attributes.
                return Enumerable.Empty<T>();
            }

            var methodAttributes = controllerActionDescriptor.MethodInfo.GetCustomAttributes<T>();
            if (methodAttributes.Any())
            {
                return methodAttributes;
            }

            return controllerActionDescriptor.ControllerTypeInfo.GetCustomAttributes<T>();
        }
    }
}
