/*
 * Read-only shape of an activity: its name, its class, factory and search class names, and its
 * Type.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public interface IActivityModel
    {
        string Name { get; }
        string ClassName { get; }
        string FactoryClassName { get; }
        string SearchClassName { get; }
        Type Type { get; }
    }
}
