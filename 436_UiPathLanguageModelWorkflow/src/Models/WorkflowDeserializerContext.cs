/*
 * Holds the scoped state used while deserializing a workflow. Contexts form a chain through their
 * parent. A child shares its parent's error bag, scoped types and available assemblies and
 * imports, stacks its own variables in front of the parent's, and may replace the assembly scope.
 * Used imports and assemblies are unioned along the chain. Variable renames are looked up from the
 * innermost scope outward. Errors are either thrown or collected, depending on the caller's flag.
 */
using System;
using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Models;

internal class WorkflowDeserializerContext
{
    private readonly WorkflowDeserializerContext _parent;
    private readonly AssemblyScope _assemblyScope;

    private readonly IDictionary<string, string> _currentRenamedVariables; // key: old name, value: new name

    /// <summary>
    /// Scopes are ordered innermost first, because child contexts prepend their own dictionary.
    /// </summary>
    public IEnumerable<IDictionary<string, Type>> Variables { get; }

    /// <summary>
    /// Union over the chain removes duplicate imports between the parent's scope and the child's.
    /// </summary>
    public IEnumerable<string> UsedNamespaceImports =>
        (_assemblyScope?.UsedNamespaceImports ?? Array.Empty<string>()).Union(_parent?.UsedNamespaceImports ?? Array.Empty<string>());

    public IEnumerable<Assembly> UsedAssemblies =>
        (_assemblyScope?.UsedAssemblies ?? Array.Empty<Assembly>()).Union(_parent?.UsedAssemblies ?? Array.Empty<Assembly>());

    public HashSet<Type> ScopedTypes { get; }

    /// <summary>
    /// Every context in a chain adds to the same bag, so errors from nested contexts reach the
    /// root. A ConcurrentBag allows adds from parallel tasks.
    /// </summary>
    public ConcurrentBag<string> Errors { get; }

    public IEnumerable<string> AvailableNamespaceImports { get; }
    public IDictionary<string, Assembly> AvailableAssemblies { get; }
    public Activity ConfiguredTarget { get; }

    public WorkflowDeserializerContext(IDictionary<string, Type> variables,
        IDictionary<string, string> renamedVariables,
        IDictionary<string, Assembly> availableAssemblies,
        IEnumerable<string> availableNamespaceImports,
        IEnumerable<Assembly> usedAssemblies = null,
        ConcurrentBag<string> errors = null)
    {
        _assemblyScope = new AssemblyScope(usedAssemblies, null);
        _currentRenamedVariables = renamedVariables;
        // A root context starts with a single variable scope.
        Variables = new[]{variables};
        AvailableAssemblies = availableAssemblies;
        AvailableNamespaceImports = availableNamespaceImports;
        Errors = errors ?? new ConcurrentBag<string>();
        ScopedTypes = [];
    }

    internal WorkflowDeserializerContext(WorkflowDeserializerContext parent,
        IDictionary<string, Type> variables, IDictionary<string, string> renamedVariables) : this(parent)
    {
        // The new scope goes in front, so its names shadow outer ones in lookups.
        Variables = Variables.Prepend(variables);
        _currentRenamedVariables = renamedVariables;
    }

    internal WorkflowDeserializerContext(WorkflowDeserializerContext parent, AssemblyScope assemblyScope) : this(parent)
    {
        // The assembly scope is replaced, but the used imports and assemblies still include the
        // parent's through the union properties.
        _assemblyScope = assemblyScope;
    }

    internal WorkflowDeserializerContext(WorkflowDeserializerContext parent, AssemblyScope assemblyScope, Activity configuredTarget) : this(parent)
    {
        _assemblyScope = assemblyScope;
        ConfiguredTarget = configuredTarget;
    }

    /// <summary>
    /// Shares the parent's collections by reference rather than copying them. ConfiguredTarget and
    /// renamed variables are not inherited, so they stay null unless the public constructor sets
    /// them.
    /// </summary>
    private WorkflowDeserializerContext(WorkflowDeserializerContext parent)
    {
        _parent = parent;
        AvailableAssemblies = _parent.AvailableAssemblies;
        AvailableNamespaceImports = _parent.AvailableNamespaceImports;
        Errors = _parent.Errors;
        ScopedTypes = _parent.ScopedTypes;
        Variables = _parent.Variables;
    }

    public void AddExceptionMessage(string message)
    {
        Errors.Add(message);
    }

    public void ThrowOrAddError(string errMessage, bool doThrow)
    {
        // When a configured target has an id, the message is prefixed with "(id) ".
        string id = ConfiguredTarget is not null ? WorkflowViewState.GetIdRef(ConfiguredTarget) : null;
        errMessage = !string.IsNullOrEmpty(id) ? $"({id}) " + errMessage : errMessage;

        if (doThrow)
        {
            throw new InvalidOperationException(errMessage);
        }

        Errors.Add(errMessage);
    }

    public void ThrowOrAddError(string errMessage, string idRef, bool doThrow)
    {
        // The idRef is appended only if it is not already in the message. For example, "Bad value"
        // with idRef "Assign_1" becomes "Bad value (Assign_1)".
        string errMessageWithIdRef = !string.IsNullOrEmpty(idRef) && !errMessage.Contains(idRef) ? $"{errMessage} ({idRef})" : errMessage;
        if (doThrow)
        {
            throw new InvalidOperationException(errMessageWithIdRef);
        }

        Errors.Add(errMessageWithIdRef);
    }

    /// <summary>
    /// Scopes are walked innermost first and TryAdd keeps the first name found, so an inner
    /// declaration wins. For example, an outer x of type Int32 and an inner x of type String give x
    /// as String.
    /// </summary>
    public IDictionary<string, Type> GetCurrentScopeVariables()
    {
        Dictionary<string, Type> scopeVariables = [];
        foreach (var scope in Variables)
        {
            foreach (var (name, type) in scope)
            {
                scopeVariables.TryAdd(name, type);
            }
        }

        return scopeVariables;
    }

    public bool TryGetVariableType(string identifier, out Type type)
    {
        type = null;

        // FirstOrDefault over the innermost-first scopes returns the nearest declaration.
        var scopeContainingVariable = Variables.FirstOrDefault(scope => scope.ContainsKey(identifier));

        if (scopeContainingVariable == null)
        {
            return false;
        }

        type = scopeContainingVariable[identifier];

        return true;
    }

    public bool TryGetRenamedIdentifier(string expression, out string oldIdentifier, out string newIdentifier)
    {
        oldIdentifier = newIdentifier = null;

        // The first scope holding a name that ExpressionContainsVar matches is chosen, so a name
        // that is only part of a longer identifier does not hide outer scopes.
        var scopeContainingVariable = GetRenamedVariableScopes().FirstOrDefault(scope => scope.Keys.Any(name => DeserializerUtils.ExpressionContainsVar(expression, name)));

        if (scopeContainingVariable == null)
        {
            return false;
        }

        // If several names in the chosen scope match, the first in the dictionary's enumeration
        // order is taken.
        oldIdentifier = scopeContainingVariable.Keys.FirstOrDefault(name => DeserializerUtils.ExpressionContainsVar(expression, name));

        if (oldIdentifier == null)
        {
            return false;
        }

        newIdentifier = scopeContainingVariable[oldIdentifier];

        return true;
    }

    private IEnumerable<IDictionary<string, string>> GetRenamedVariableScopes()
    {
        // Built recursively: the parent's scopes come first and this context's map is placed in
        // front, giving innermost-first order. Contexts without a rename map add nothing.
        var scopes = _parent?.GetRenamedVariableScopes() ?? Array.Empty<IDictionary<string, string>>();
        return _currentRenamedVariables != null ? scopes.Prepend(_currentRenamedVariables) : scopes;
    }
    /// <summary>
    /// Combines the assemblies needed by the types of all visible variables with the used
    /// assemblies of the chain, without duplicates.
    /// </summary>
    public List<Assembly> GetCurrentScopeAssemblies() => CompileUtils
        .GetRequiredAssemblies(AvailableAssemblies, GetCurrentScopeVariables().Values)
        .Union(UsedAssemblies ?? [])
        .ToList();
}
