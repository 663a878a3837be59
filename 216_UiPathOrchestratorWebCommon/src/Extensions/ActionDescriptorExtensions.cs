using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace UiPath.Orchestrator.Web.Common.Extensions
{
    public static class ActionDescriptorExtensions
    {
        /// <summary>
        /// Whether the action is a controller action of a <typeparamref name="TController"/>.
        /// </summary>
        public static bool IsFromController<TController>(this ActionDescriptor actionDescriptor)
            => actionDescriptor is ControllerActionDescriptor controllerAction
               && typeof(TController).IsAssignableFrom(controllerAction.ControllerTypeInfo);

        /// <summary>
        /// Whether the action method or its controller (inherited ones included) carries an
        /// attribute of type <typeparamref name="TAttribute"/>.
        /// </summary>
        public static bool ActionOrControllerHasAttribute<TAttribute>(this ControllerActionDescriptor actionDescriptor)
            => actionDescriptor.MethodInfo.GetCustomAttributes(true).OfType<TAttribute>().Any()
               || actionDescriptor.ControllerTypeInfo.GetCustomAttributes(true).OfType<TAttribute>().Any();
    }
}
