/*
 * Contract for creating an object from a runtime Type or from a generic type argument.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IInstanceCreator
    {
        object CreateInstance(Type t);
        T CreateInstance<T>();
    }
}
