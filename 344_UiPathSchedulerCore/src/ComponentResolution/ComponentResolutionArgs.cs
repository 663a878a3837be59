using System;

namespace UiPath.Scheduler.Core.ComponentResolution;

/// <summary>
/// Carries the component name and an optional service provider, which may be null, used to resolve
/// the component.
/// </summary>
public struct ComponentResolutionArgs
{
    public ComponentResolutionArgs(string name, IServiceProvider serviceProvider = null)
    {
        Name = name;
        ServiceProvider = serviceProvider;
    }

    /// <summary>
    /// Gets the name of component.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the IServiceProvider to be used for resolving component dependencies.
    /// </summary>
    public IServiceProvider ServiceProvider { get; }
}
