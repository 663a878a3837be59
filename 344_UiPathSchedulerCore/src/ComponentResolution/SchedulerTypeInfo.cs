using System;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Schedules;

namespace UiPath.Scheduler.Core.ComponentResolution;

public class SchedulerTypeInfo
{
    /// <summary>
    /// Gets or sets scheduler type.
    /// </summary>
    /// <remarks>
    /// Stored on class in order to avoid multiple computations in delegate for each invocation.
    /// </remarks>
    public Type SchedulerType { get; }

    /// <summary>
    /// Gets Scheduler implemented generic interface type.
    /// </summary>
    public Type InterfaceType { get; }

    /// <summary>
    /// Gets Configuration type from generic arg type of Scheduler implemented generic interface.
    /// </summary>
    public Type ConfigurationType { get; }

    public SchedulerTypeInfo(Type schedulerType)
    {
        SchedulerType = schedulerType;
        InterfaceType = ValidateSchedulerType(schedulerType);
        // IScheduler<> has a single type argument, which is the configuration type.
        ConfigurationType = InterfaceType.GenericTypeArguments[0];
    }

    public bool CheckConfiguration(object configuration)
    {
        // Throws on failure, so a true return only ever means the configuration is valid.
        if (configuration == null)
        {
            throw new InvalidOperationException("Invalid configuration for " + SchedulerType.Name);
        }

        if (!ConfigurationType.IsAssignableFrom(configuration.GetType()))
        {
            throw new InvalidOperationException("The configuration object type " + configuration.GetType().Name + " is incompatible with the expected configuration type " + ConfigurationType.Name);
        }

        return true;
    }

    /// <summary>
    /// Checks if configuration is set.
    /// </summary>
    public static bool CheckConfiguration(Type schedulerType, string name, object configuration)
    {
        // This resolves and caches a scheduler for the name as a side effect of the check.
        return SchedulerResolutionCache.GetOrAdd(name, schedulerType).TypeInfo.CheckConfiguration(configuration);
    }

    /// <summary>
    /// Checks if scheduler type implements IScheduler interface and returns that interface type.
    /// </summary>
    /// <param name="implType">Scheduler type.</param>
    /// <returns>IScheduler interface.</returns>
    public static Type ValidateSchedulerType(Type implType)
    {
        var interfaces = implType.GetMatchingGenericInterfaces(typeof(IScheduler<>));
        if (interfaces.Length == 0)
        {
            throw new InvalidOperationException("Scheduler " + implType.Name + " does not implement either IScheduler<TConfiguration>");
        }

        // More than one match is rejected because the invoker could not choose which method to
        // call.
        if (interfaces.Length >= 2)
        {
            throw new InvalidOperationException("Scheduler " + implType.Name + " should not implement multiple IScheduler<TConfiguration> interfaces");
        }

        return interfaces[0];
    }
}
