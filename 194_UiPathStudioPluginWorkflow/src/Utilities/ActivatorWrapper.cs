/*
 * Implements IInstanceCreator by passing straight to Activator.CreateInstance, so any type created
 * this way needs a public parameterless constructor.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal sealed class ActivatorWrapper : IInstanceCreator
    {
        public object CreateInstance(Type t)
        {
            return Activator.CreateInstance(t);
        }

        public T CreateInstance<T>()
        {
            return Activator.CreateInstance<T>();
        }
    }
}
