/*
 * Creates objects from a runtime Type or a generic type argument.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IInstanceCreator
{
    object CreateInstance(Type t);
    T CreateInstance<T>();
}
