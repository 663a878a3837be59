using System.Reflection;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class ControllerActionDescriptorExtensions
{
    /// <summary>
    /// The attribute on the action wins over the one on its controller; null where neither has it.
    /// </summary>
    public static T GetAttributeFromActionOrController<T>(this ControllerActionDescriptor descriptor) where T : Attribute
        => descriptor.MethodInfo.GetCustomAttribute<T>() ?? descriptor.ControllerTypeInfo.GetCustomAttribute<T>();
}
