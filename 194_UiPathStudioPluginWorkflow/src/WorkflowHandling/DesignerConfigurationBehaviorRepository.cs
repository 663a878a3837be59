/*
 * Keeps behavior factories grouped by property name, in the order they were registered, so each
 * property can list the factories registered for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <inheritdoc />
public sealed class DesignerConfigurationBehaviorRepository : IDesignerConfigurationBehaviorRepository
{
    private Dictionary<string, List<Func<object>>> _factories = new();

    /// <inheritdoc />
    public IEnumerable<Func<object>> EnumerateBehaviorFactories([CallerMemberName] string propertyName = null)
    {
        return _factories.TryGetValue(propertyName, out var list) ? list : Enumerable.Empty<Func<object>>();
    }

    /// <inheritdoc />
    public void RegisterBehaviorFactory(string propertyName, Func<object> behaviorFactory)
    {
        if (!_factories.TryGetValue(propertyName, out var list))
        {
            list = new List<Func<object>>();
            _factories[propertyName] = list;
        }

        list.Add(behaviorFactory);
    }
}
