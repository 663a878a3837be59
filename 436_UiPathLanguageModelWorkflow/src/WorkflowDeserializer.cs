/*
 * Turns a parsed YAML workflow model into Windows Workflow activities. DeserializeAsync first
 * resolves the model's variables and arguments into a shared WorkflowDeserializerContext. It then
 * builds a wrapper Sequence: the trigger (or a manual fallback) goes first, followed by one
 * activity per workflow entry, each created by the injected configurator. Variables that are not
 * arguments are declared on that sequence. When the options ask for it, the sequence is wrapped in
 * a DynamicActivity whose namespaces, assembly references and arguments come from the types
 * gathered along the way. Problems are mostly collected as error strings, while
 * PopulateWorkflowArguments may throw instead when AbortOnTypeError is set.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using ICSharpCode.CodeConverter.Common;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

using Microsoft.CSharp.RuntimeBinder;

using UiPath.LanguageModel.Workflow.Utils;

using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Scripting;

using System.Collections.Concurrent;
using System.CodeDom;

#nullable enable annotations

namespace UiPath.LanguageModel.Workflow;

internal class WorkflowDeserializer : IWorkflowDeserializer
{
    // imports in System activities expression don't include Microsoft namespaces
    private static readonly IEnumerable<string> SystemImports = new[]{"System", "System.Collections", "System.Collections.Generic", "System.Data", "System.IO", "System.Linq", "Microsoft.VisualBasic.CompilerServices", "Microsoft"};
    /// <summary>
    /// Injected collaborators and options, kept for the instance's lifetime and shared by every
    /// deserialization it runs.
    /// </summary>
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly ICoreActivityConfigurator _activityConfigurator;
    private readonly DeserializationOptions _deserializationOptions;
    private readonly IAssemblyRetriever _assemblyRetriever;

    public WorkflowDeserializer(ITypeNameResolver typeNameResolver, ICoreActivityConfigurator activityConfigurator, DeserializationOptions deserializationOptions, IAssemblyRetriever assemblyRetriever)
    {
        _typeNameResolver = typeNameResolver;
        _activityConfigurator = activityConfigurator;
        _deserializationOptions = deserializationOptions;
        _assemblyRetriever = assemblyRetriever;
    }

    /// <summary>
    /// Builds the result in a fixed order: context first, so variable types and renames are known;
    /// then the trigger, so it sits at index 0; then the workflow body; then variable declarations;
    /// then the optional DynamicActivity wrapper.
    /// </summary>
    public async Task<ActivityGenerationResult> DeserializeAsync(LMYamlModel yamlModel, ConcurrentBag<string> deserializationErrors)
    {
        // This local bag is the one handed to the context, so errors raised while creating
        // activities land here; the caller's bag is only appended when the result is built.
        var errors = new ConcurrentBag<string>();

        (IDictionary<string, Variable> wfArguments, Dictionary<string, Type> globalTypes, WorkflowDeserializerContext context) = InitWorkflowContext(yamlModel, errors);
        var entrySequence = new Sequence(); // This is the wrapper sequence that will be returned. It will also include the trigger (if configured)

        // The trigger must be added before the body, because SetTrigger may clear the sequence
        // when it falls back to a manual trigger.
        await SetTrigger(yamlModel, context, entrySequence);
        foreach (var activityModel in yamlModel.Workflow)
        {
            Activity? activity = await _activityConfigurator.CreateActivityAsync(activityModel, context);
            if (activity != null)
            {
                entrySequence.Activities.Add(activity);
            }
        }

        // Put the variables not used as arguments onto the sequence
        foreach (var item in context.Variables.First())
        {
            // The first scope of context.Variables holds the merged variable and argument names.
            // Argument names are left out here so they are not also declared as plain sequence
            // variables.
            if (!wfArguments.ContainsKey(item.Key))
            {
                entrySequence.Variables.Add(Variable.Create(item.Key, item.Value, VariableModifiers.None));
            }
        }

        // A missing process name becomes a fixed placeholder. The error list combines the local
        // errors with those passed in by the caller.
        var deserializationResult = new ActivityGenerationResult(entrySequence, yamlModel.ProcessName ?? "Empty process name", yamlModel.NamespaceImports.ToList(), errors.Concat(deserializationErrors).ToList());
        if (_deserializationOptions.DeserializeAsDynamicActivity)
        {
            // BuildDynamicActivity widens yamlModel.NamespaceImports, so NamespacesToImport is
            // read again afterwards to pick up the added namespaces.
            var dynamicActivity = BuildDynamicActivity(yamlModel, context, entrySequence, globalTypes, context.ScopedTypes);
            deserializationResult.NamespacesToImport = yamlModel.NamespaceImports.ToList();
            deserializationResult.Activity = dynamicActivity;
        }

        return deserializationResult;
    }

    /// <summary>
    /// Adds the configured trigger when it can be created. With UseFallbackTrigger, a missing
    /// trigger, or a first activity that HasValidTrigger rejects, clears the sequence and inserts a
    /// ManualTrigger, recording an error. For example, a trigger that came back as the fallback
    /// activity type is replaced.
    /// </summary>
    private async Task SetTrigger(LMYamlModel yamlModel, WorkflowDeserializerContext context, Sequence entrySequence)
    {
        Activity? triggerActivity;

        // The assignment inside the condition runs only when a trigger is configured, and a null
        // result adds nothing.
        if (yamlModel.Trigger != null && (triggerActivity = await _activityConfigurator.CreateActivityAsync(yamlModel.Trigger, context)) != null)
        {
            entrySequence.Activities.Add(triggerActivity);
        }

        if (_deserializationOptions.UseFallbackTrigger)
        {
            if (yamlModel.Trigger == null || (yamlModel.Trigger != null && !HasValidTrigger(entrySequence.Activities)))
            {
                var manualTrigger = new ActivityModel { Type = "UiPath.Core.Activities.ManualTrigger" };
                context.Errors.Add("The input trigger couldn't be resolved, so " + manualTrigger.Type + " was used instead.");
                // Because this runs before the body is added, Clear only removes a trigger that
                // failed validation.
                entrySequence.Activities.Clear();

                var defaultTriggerActivity = await _activityConfigurator.CreateActivityAsync(manualTrigger, context);
                if (defaultTriggerActivity != null)
                {
                    entrySequence.Activities.Add(defaultTriggerActivity);
                }
            }
        }
    }

    /// <summary>
    /// Merges the imports, then parses variables and then arguments with one shared rename map. The
    /// returned tuple holds the arguments only, a name-to-type map of both, and the new context.
    /// </summary>
    private (IDictionary<string, Variable> wfArguments, Dictionary<string, Type>, WorkflowDeserializerContext context) InitWorkflowContext(LMYamlModel model, ConcurrentBag<string> errors)
    {
        var allNamespaceImports = model.NamespaceImports.Union(SystemImports).ToList();
        // The merged list is written back to the model so later type resolution and the result see
        // the system namespaces too.
        model.NamespaceImports = allNamespaceImports;

        var renamed = new Dictionary<string, string>();

        var variables = ParseVariables(model.Variables, allNamespaceImports, model, errors, renamed);
        var arguments = ParseVariables(model.Arguments, allNamespaceImports, model, errors, renamed);

        // On a name clash the variable wins. For example, variable x: Int32 and argument x: String
        // leave x mapped to Int32. Distinct uses the key-only comparer.
        var wfVariablesAndArguments = variables.Union(arguments.Where(a => !variables.ContainsKey(a.Key))).Distinct(new VariableKeyValuePairComparer())
            .ToDictionary(d => d.Key, d => d.Value.Type);

        // Maps each loaded, non-dynamic assembly by simple name; when several share a name, the
        // first one returned is kept.
        var assemblyMap = _assemblyRetriever.GetAssemblies().Where(a => a != null && !a.IsDynamic).GroupBy(a => a.GetName().Name).ToDictionary(a => a.Key, a => a.First());
        var context = new WorkflowDeserializerContext(wfVariablesAndArguments, renamed, assemblyMap, model.NamespaceImports, WorkflowUtils.DefaultReferencedAssemblies.ToHashSet(), errors);
        return (arguments, wfVariablesAndArguments, context);
    }


    /// <summary>
    /// Valid only when the first activity exists, is not the fallback activity type, and the
    /// options classify it as a trigger.
    /// </summary>
    private bool HasValidTrigger(IList<Activity> sequence)
    {
        if (!sequence.Any())
        {
            return false;
        }

        var firstActivity = sequence.First();
        if (firstActivity.GetType() == DeserializerUtils.FallbackActivityType)
        {
            return false;
        }

        return _deserializationOptions.IsTrigger(firstActivity);
    }

    /// <summary>
    /// The implementation delegate returns the same entrySequence instance. Namespaces are
    /// collected from scoped types not already imported, from every variable and argument type, and
    /// from all exported types of the default referenced assemblies.
    /// </summary>
    private DynamicActivity BuildDynamicActivity(LMYamlModel yamlModel, WorkflowDeserializerContext context, Sequence entrySequence, Dictionary<string, Type> wfVariablesAndArguments, ISet<Type> scopedTypes)
    {
        var dynamicActivity = new DynamicActivity()
        {
            Implementation = () => entrySequence,
            DisplayName = yamlModel.ProcessName
        };

        // resolve types of variables
        var referencedAssemblies = new HashSet<Assembly>();
        var allUsedNamespaces = new HashSet<string>();
        foreach (var scopedType in scopedTypes)
        {
            // A scoped type whose namespace is already imported adds neither its namespace nor its
            // assembly.
            if (!string.IsNullOrEmpty(scopedType.Namespace) && !yamlModel.NamespaceImports.Contains(scopedType.Namespace))
            {
                allUsedNamespaces.Add(scopedType.Namespace);
                referencedAssemblies.Add(scopedType.Assembly);
            }
        }

        foreach (var typedVariable in wfVariablesAndArguments)
        {
            // Variable and argument types are added regardless of existing imports, as long as
            // they have a namespace.
            if(typedVariable.Value != null && !string.IsNullOrEmpty(typedVariable.Value.Namespace))
            {
                allUsedNamespaces.Add(typedVariable.Value.Namespace);
                referencedAssemblies.Add(typedVariable.Value.Assembly);
            }
        }
        var dynamicAssemblies = referencedAssemblies.Select(a => new AssemblyReference { Assembly = a, AssemblyName = a.GetName() }).ToList();
        var defaultReferencedAssemblies = WorkflowUtils.DefaultReferencedAssemblies.Select(a => (AssemblyReference)a).Distinct();

        // GetExportedTypes enumerates every public type of each default assembly, and null
        // namespaces are filtered out.
        allUsedNamespaces.AddRange(defaultReferencedAssemblies.SelectMany(a => a.Assembly.GetExportedTypes().Select(t => t.Namespace).Where(n => n != null)));

        TextExpression.SetNamespacesForImplementation(dynamicActivity, allUsedNamespaces.ToList());
        // References are the collected assemblies plus any default assembly not already among
        // them.
        TextExpression.SetReferencesForImplementation(dynamicActivity, dynamicAssemblies.Union(defaultReferencedAssemblies.Where(a=>!referencedAssemblies.Contains(a.Assembly))).ToList());

        // Widening the imports here lets the argument types below resolve against the same
        // namespaces.
        yamlModel.NamespaceImports = yamlModel.NamespaceImports.Union(allUsedNamespaces).ToList();

        PopulateWorkflowArguments(dynamicActivity, yamlModel.Arguments, yamlModel.NamespaceImports, context, _deserializationOptions, _typeNameResolver);

        return dynamicActivity;
    }

    /// <summary>
    /// For each model, resolves the type through the imports and falls back to inference from
    /// usage; an unresolved entry is reported and skipped. Names containing a dot are skipped
    /// without an error. Other names are made valid identifiers, any rename is recorded, and
    /// duplicates are reported.
    /// </summary>
    private IDictionary<string, Variable> ParseVariables(
        IEnumerable<VariableModel> variableModels,
        IEnumerable<string> namespaceImports,
        LMYamlModel yamlModel,
        ConcurrentBag<string> errors,
        IDictionary<string, string> renamed)
    {
        var vars = new Dictionary<string, Variable>();
        foreach (VariableModel varModel in variableModels)
        {
            // A null type string becomes empty, so resolution fails and inference is tried.
            if (!_typeNameResolver.TryFindType(varModel.Type ?? "", namespaceImports, out Type? type))
            {
                // try inferring the type if it was not set in yaml
                type = TryInferTypeFromUsage(varModel.Name, yamlModel);
                if (type == null)
                {
                    errors.Add("Could not resolve type " + varModel.Type + " for variable " + varModel.Name);
                    continue;
                }
            }

            if (!varModel.Name.Contains('.'))
            {
                // try deducing the actual name
                string varName = GetValidVariableName(varModel.Name, _deserializationOptions.ExpressionLanguage);
                if (!vars.ContainsKey(varName))
                {
                    if (varName != varModel.Name)
                    {
                        // TryAdd keeps the first mapping, which matters because variables and
                        // arguments share this map.
                        renamed.TryAdd(varModel.Name, varName);
                    }
                    vars.Add(varName, Variable.Create(varName, type, VariableModifiers.None));
                }
                else
                {
                    // Duplicates are checked after sanitizing, so two different YAML names that
                    // sanitize to the same identifier also collide.
                    errors.Add("Duplicate variable definition for " + varModel.Name);
                }
            }
        }

        return vars;
    }

    /// <summary>
    /// Breadth-first search over the trigger and then the workflow activities. The first parameter
    /// whose expression text equals the name decides the type. Activities whose type cannot be
    /// resolved are neither inspected nor descended into. Returns null when nothing matches.
    /// </summary>
    private Type? TryInferTypeFromUsage(string name, LMYamlModel yamlModel)
    {
        Queue<ActivityModel> queue = new();

        if (yamlModel.Trigger != null)
        {
            queue.Enqueue(yamlModel.Trigger);
        }

        foreach (var activity in yamlModel.Workflow)
        {
            queue.Enqueue(activity);
        }

        while (queue.Count > 0)
        {
            var currentActivity = queue.Dequeue();
            // No imports are passed, so an activity type resolves only if the resolver can find it
            // from the type string alone.
            if (_typeNameResolver.TryFindType(currentActivity.Type ?? "", Enumerable.Empty<string>(), out var activityType))
            {
                foreach (var param in currentActivity.Params)
                {
                    // search for the variable in the current activity by its name
                    if (param.Value is ExpressionModel expr && expr.Value == name)
                    {
                        // Only an expression whose whole text equals the name counts, so x + 1
                        // does not. The parameter key is looked up as a property on the activity
                        // type; if no such property exists, the search continues.
                        var pi = activityType.GetPropertyInfo(param.Key);
                        if (pi != null)
                        {
                            // Argument properties yield their generic argument, so
                            // InArgument<String> gives String, while a non-generic Argument gives
                            // object; any other property yields its own type.
                            if (pi.PropertyType.IsAssignableTo(typeof(Argument)))
                            {
                                if (pi.PropertyType.IsGenericType)
                                {
                                    return pi.PropertyType.GenericTypeArguments.First();
                                }
                                else
                                {
                                    return typeof(object);
                                }
                            }
                            else
                            {
                                return pi.PropertyType;
                            }
                        }
                    }

                    // Nested activities from list values, activity values and an object's Handler
                    // property are queued behind the current level.
                    switch(param.Value)
                    {
                        case ParameterListModel l:
                            foreach (var activity in l.Values.OfType<ActivityModel>())
                            {
                                queue.Enqueue(activity);
                            }
                            break;
                        case ActivityModel a:
                            queue.Enqueue(a);
                            break;
                        case ObjectModel o:
                            {
                                // Handler is the only object property searched; other properties
                                // of an ObjectModel are not traversed.
                                if (o.Properties.TryGetValue("Handler", out var handler))
                                {
                                    if (handler is ParameterListModel l)
                                    {
                                        foreach (var activity in l.Values.OfType<ActivityModel>())
                                        {
                                            queue.Enqueue(activity);
                                        }
                                    }
                                    else if (handler is ActivityModel a)
                                    {
                                        queue.Enqueue(a);
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        return null;
    }


    // produces a valid variable name based on identifier. They are the same value except for identifiers with special characters
    public static string GetValidVariableName(string identifier, AutopilotExpressionLanguage language)
    {
        // Identifiers the provider already accepts are returned unchanged; otherwise
        // CreateValidIdentifier's result is trimmed. Any language other than CSharp uses the VB
        // rules.
        if (language == AutopilotExpressionLanguage.CSharp)
        {
            if (WorkflowUtils.CSharpCodeProvider.IsValidIdentifier(identifier))
            {
                return identifier;
            }
            else
            {
                return WorkflowUtils.CSharpCodeProvider.CreateValidIdentifier(identifier).TrimStart().TrimEnd();
            }
        }
        else
        {
            if (WorkflowUtils.VBCodeProvider.IsValidIdentifier(identifier))
            {
                return identifier;
            }

            return WorkflowUtils.VBCodeProvider.CreateValidIdentifier(identifier).TrimStart().TrimEnd();
        }

    }

    /// <summary>
    /// Equality and hashing use only the key, so Distinct keeps the first pair for each name
    /// whatever its Variable.
    /// </summary>
    private class VariableKeyValuePairComparer : IEqualityComparer<KeyValuePair<string, Variable>>
    {
        public bool Equals(KeyValuePair<string, Variable> x, KeyValuePair<string, Variable> y)
        {
            return x.Key == y.Key;
        }

        public int GetHashCode(KeyValuePair<string, Variable> obj)
        {
            return obj.Key.GetHashCode();
        }
    }

    /// <summary>
    /// Resolves each argument's type, reporting and skipping unresolved ones, and adds a
    /// DynamicActivityProperty built from Argument.Create with the model's direction. The property
    /// type is the concrete argument's runtime type, such as InArgument&lt;String&gt; for an In
    /// argument of String.
    /// </summary>
    internal static void PopulateWorkflowArguments(object workflow, IEnumerable<ArgumentModel> argumentModels, IEnumerable<string> namespaceImports, WorkflowDeserializerContext context, DeserializationOptions options, ITypeNameResolver typeNameResolver)
    {
        if (workflow is not DynamicActivity
            && workflow is not ActivityBuilder
            )
        {
            context.ThrowOrAddError($"{workflow} is not of DynamicActivity type, nor ActivityBuilder. Cannot populate the arguments.", options.AbortOnTypeError);
        }

        foreach (ArgumentModel argModel in argumentModels)
        {
            if (!typeNameResolver.TryFindType(argModel.Type ?? "", namespaceImports, out Type? type))
            {
                context.ThrowOrAddError("Could not resolve type " + argModel.Type + " for argument " + argModel.Name, options.AbortOnTypeError);
                continue;
            }
            var argument = Argument.Create(type, argModel.Direction);
            // The dynamic binding lets one call reach the Properties collection of either a
            // DynamicActivity or an ActivityBuilder. Names go through GetValidVariableName so they
            // match the renames made in ParseVariables.
            dynamic d = workflow;
            d.Properties.Add(new DynamicActivityProperty
            {
                Name = GetValidVariableName(argModel.Name, options.ExpressionLanguage),
                Type = argument.GetType(),
                Value = argument
            });
        }
    }
}
