/*
 * Finds plugins by type, handler types for a type, and a command handler by command type and
 * domain.
 */
namespace UiPath.TestManagementHub.Common.Plugin;

using System;
using System.Collections.Generic;

public interface IPluginManager
{
    IList<T> GetPlugins<T>() where T : IPlugin;
    IReadOnlyList<Type> GetHandlerTypes(Type type);
    Type GetCommandHandlerType(Type commandType, string domain);
}
