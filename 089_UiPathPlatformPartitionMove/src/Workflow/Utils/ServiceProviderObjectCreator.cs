/*
 * Creates DurableTask activity and orchestration instances by resolving them from the DI container
 * rather than constructing them directly, so they can take injected constructor dependencies. The
 * name and version are either derived from the type by NameVersionHelper or given explicitly.
 * These are the keys under which scheduling calls such as ScheduleTask find the task.
 */
using DurableTask.Core;
using System;

namespace UiPath.Platform.Partition.Move.Workflow.Utils;

public class ServiceProviderObjectCreator<T> : ObjectCreator<T>
{
    private readonly Type _prototype;
    private readonly IServiceProvider _serviceProvider;

    public ServiceProviderObjectCreator(Type type, IServiceProvider serviceProvider)
    {
        this._prototype = type;
        this._serviceProvider = serviceProvider;
        Initialize(type);
    }

    public ServiceProviderObjectCreator(Type type, String name, String version, IServiceProvider serviceProvider)
    {
        this._prototype = type;
        this._serviceProvider = serviceProvider;
        Initialize(name, version);
    }

    public override T Create()
    {
        // GetService returns null for an unregistered type, so each task type must also be
        // registered in the container.
        return (T)this._serviceProvider.GetService(_prototype);
    }

    private void Initialize(object obj)
    {
        Name = NameVersionHelper.GetDefaultName(obj);
        Version = NameVersionHelper.GetDefaultVersion(obj);
    }

    private void Initialize(string name, string version)
    {
        Name = name;
        Version = version;
    }
}
