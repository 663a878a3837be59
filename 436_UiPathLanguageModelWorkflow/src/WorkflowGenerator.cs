/*
 * Turns a parsed language-model YAML model into a Windows Workflow activity tree, either as a
 * whole workflow or as a single activity that is created or updated. GenerateAsync builds a
 * WorkflowGeneratorContext from the declared variables and arguments and hands it to the core
 * activity configurator. It then configures the trigger and each workflow activity model into one
 * entry Sequence, in that order. Variables the configurator leaves in the context's top scope are
 * declared on that sequence. When the options ask for a workflow, the sequence is wrapped in a
 * DynamicActivity with namespace and assembly references gathered from the used types, and the
 * arguments become its properties. Problems are collected as messages in ConcurrentBag instances
 * instead of stopping generation.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Xaml;
using Microsoft.CSharp;
using UiPath.Shared.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
namespace UiPath.LanguageModel.Workflow;
using Activity = System.Activities.Activity;

/// <summary>
/// Each public call builds a new WorkflowGeneratorContext and passes it to the core activity
/// configurator before any model is configured, so that call order must be kept.
/// </summary>
internal class WorkflowGenerator : IWorkflowGenerator
{
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly ICoreActivityConfigurator _activityConfigurator;
    private readonly IUIAActivityConfigurator _uiaActivityConfigurator;
    private readonly DeserializationOptions _deserializationOptions;
    private readonly IAssemblyContainer _assemblyContainer;

    /// <summary>
    /// Unioned into the model's imports and into the caller's imported namespaces; Union drops
    /// duplicates, so a model that already imports System keeps a single copy.
    /// </summary>
    private static readonly IEnumerable<string> DefaultImports = new[]
    {
        "System",
        "System.Collections",
        "System.Collections.Generic",
        "System.IO",
        "System.Linq",
        "Microsoft.VisualBasic.CompilerServices",
    };

    public WorkflowGenerator(ITypeNameResolver typeNameResolver, ICoreActivityConfigurator activityConfigurator,
        IUIAActivityConfigurator uiaActivityConfigurator,
        DeserializationOptions deserializationOptions, IAssemblyContainer assemblyContainer)
    {
        _typeNameResolver = typeNameResolver;
        _activityConfigurator = activityConfigurator;
        _uiaActivityConfigurator = uiaActivityConfigurator;
        _deserializationOptions = deserializationOptions;
        _assemblyContainer = assemblyContainer;
    }

    public async Task<ActivityGenerationResult> GenerateAsync(LMYamlModel yamlModel,
        ConcurrentBag<string> deserializationErrors)
    {
        // Holds messages raised during generation; deserializationErrors from the caller are
        // appended after these in the result.
        var errors = new ConcurrentBag<string>();

        (var wfArguments, var globalTypes,
            var context) = InitWorkflowContext(yamlModel, errors);

        // Activity Config allows access to inherited generator context while processing the current model.
        _activityConfigurator.WithWorkflowGeneratorContext(context);

        // It is created as a Sequence so it can allow nested activity placement in TrySetNewActivityFromModelAsync.
        var entrySequence = new Sequence();

        // The trigger is configured first so it becomes the first child of the sequence, which is
        // the only activity HasValidTrigger inspects.
        if (yamlModel.Trigger != null)
        {
            await _activityConfigurator.TrySetNewActivityFromModelAsync(yamlModel.Trigger, entrySequence, "Activities");
        }

        // The fallback runs only when the option is on and either no trigger was given or the
        // configured one fails HasValidTrigger. For example, a trigger named "On mail" whose type
        // resolved to the fallback activity type gets replaced by a ManualTrigger that keeps the
        // name "On mail".
        if (_deserializationOptions.UseFallbackTrigger
            && (yamlModel.Trigger == null || yamlModel.Trigger != null && !HasValidTrigger(entrySequence.Activities)))
        {
            var fallbackTrigger = WorkflowUtils.CreateTriggerModel(yamlModel.Trigger?.DisplayName ?? "Default trigger", "UiPath.Core.Activities.ManualTrigger");
            context.Errors.Add($"The input trigger couldn't be resolved, so {fallbackTrigger.Type} was used instead.");

            // Removes whatever the rejected trigger produced, so the ManualTrigger ends up first
            // in the sequence.
            entrySequence.Activities.Clear();
            await _activityConfigurator.TrySetNewActivityFromModelAsync(fallbackTrigger, entrySequence, "Activities");
        }

        // The workflow models first pass through the UIA configurator together with the context,
        // and the returned list is then configured in order into the same entry sequence.
        var modelsToConfigure =
            _uiaActivityConfigurator.CoalesceConsecutiveInvalidSequences(yamlModel.Workflow.ToList(), context);
        foreach (var activityModel in modelsToConfigure)
        {
            await _activityConfigurator.TrySetNewActivityFromModelAsync(activityModel, entrySequence, "Activities");
        }

        // Peek reads the top scope of the context's variable stack. Names that are workflow
        // arguments are skipped because arguments are added as DynamicActivity properties instead
        // of sequence variables.
        foreach (var variable in context.Variables.Peek())
        {
            if (!wfArguments.ContainsKey(variable.Key))
            {
                entrySequence.Variables.Add(
                    System.Activities.Variable.Create(variable.Key, variable.Value, VariableModifiers.None));
            }
        }

        // The dynamic activity is built first, so errors it reports are part of the result.
        DynamicActivity? dynamicActivity = _deserializationOptions.GenerateWorkflow
            ? BuildDynamicActivity(yamlModel, errors, entrySequence, globalTypes, context.ScopedTypes)
            : null;

        // A null ProcessName is replaced by a placeholder. Both import lists are read after
        // BuildDynamicActivity has widened yamlModel.NamespaceImports.
        var result = new ActivityGenerationResult(
            entrySequence,
            yamlModel.ProcessName ?? "Empty process name",
            yamlModel.NamespaceImports.ToList(),
            errors.Concat(deserializationErrors).ToList());

        if (_deserializationOptions.GenerateWorkflow)
        {
            result.NamespacesToImport = yamlModel.NamespaceImports.ToList();
            result.Activity = dynamicActivity!;
        }

        return result;
    }

    /// <summary>
    /// Configures one activity against the caller's in-scope variables. A null or generic activity
    /// is rebuilt from the model; any other activity is updated in place. Along with the activity,
    /// the result returns only the variables that configuration added beyond those passed in.
    /// </summary>
    public async Task<ActivityGenerationResult> CreateOrUpdateActivityAsync(
        Activity? activity,
        LMYamlActivityDeserializationResult? activityResult,
        IDictionary<string, Type> inScopeVariablesAndArguments,
        IEnumerable<string> importedNamespaces)
    {
        var errors = new ConcurrentBag<string>();

        importedNamespaces = importedNamespaces.Union(DefaultImports);
        // A snapshot copy taken before any configuration, so variables the configurator adds later
        // can be told apart from the ones passed in.
        var initialVariables = inScopeVariablesAndArguments.ToDictionary(d => d.Key, d => d.Value);

        // Nulls and dynamic assemblies are excluded, and assemblies are grouped by simple name
        // with the first kept. If two loaded assemblies are both named "Foo", only the one
        // enumerated first is referenced.
        var referencedAssemblies = _assemblyContainer.GetAssemblies().Where(a => a != null && !a.IsDynamic)
            .GroupBy(a => a.GetName().Name)
            .ToDictionary(a => a.Key, a => a.First());
        
        var context =
            new WorkflowGeneratorContext(inScopeVariablesAndArguments,
                importedNamespaces, null, errors, referencedAssemblies);

        // Activity Config allows access to inherited generator context while processing the current model.
        _activityConfigurator.WithWorkflowGeneratorContext(context);
        var activityModel = activityResult.Model;

        var configuredActivity = activity;
        
        //Create the activity if it's generic due to its custom type
        if (configuredActivity == null || configuredActivity.GetType().IsGenericType)
        {
            // It is created as a Sequence so it can allow nested activity placement in TrySetNewActivityFromModelAsync.
            var entrySequence = new Sequence();
            await _activityConfigurator.TrySetNewActivityFromModelAsync(activityModel, entrySequence, "Activities");
            
            // First throws if the configurator placed nothing in the temporary sequence.
            configuredActivity = entrySequence.Activities.First();
        }
        else
        {
            // The existing activity is recorded as the context's current activity before its
            // properties are set from the model's params.
            context.CurrentProcessingActivity = configuredActivity;

            await _activityConfigurator.SetPropertiesBagAsync(activityModel.Params, configuredActivity);
            // Thought is used only when DisplayName is the literal "Empty" and Thought is not.
            // With Thought "Open browser" and DisplayName "Empty", the name becomes "Open
            // browser"; with both "Empty", it stays "Empty".
            activity.DisplayName = activityModel.Thought != "Empty" && activityModel.DisplayName == "Empty"
                ? activityModel.Thought
                : activityModel.DisplayName;
        }

        var addedVariables = new Dictionary<string, Type>();
        // Any key missing from the snapshot was introduced while configuring this activity and is
        // reported back to the caller.
        foreach (var variable in context.Variables.Peek())
        {
            if (!initialVariables.ContainsKey(variable.Key))
            {
                addedVariables.Add(variable.Key, variable.Value);
            }
        }

        return new ActivityGenerationResult(
            configuredActivity,
            "Empty process name",
            importedNamespaces.ToList(),
            errors.Concat(activityResult.Errors).ToList(),
            addedVariables);
    }

    /// <summary>
    /// Resolves variables first and then arguments, using one shared renames map, and merges them
    /// into the global name-to-type map the context starts with.
    /// </summary>
    private (IDictionary<string, System.Activities.Variable> WfArguments, Dictionary<string, Type> GlobalVariables,
        WorkflowGeneratorContext Context)
        InitWorkflowContext(LMYamlModel model, ConcurrentBag<string> errors)
    {
        // Reassigns the model's imports, so later steps, including BuildDynamicActivity and the
        // result, see the default namespaces too.
        model.NamespaceImports = model.NamespaceImports.Union(DefaultImports);
        var renames = new Dictionary<string, string>();
        var variables = GetVariablesFromModel(model.Variables, model.NamespaceImports, model, errors, renames);
        var wfArguments = GetVariablesFromModel(model.Arguments, model.NamespaceImports, model, errors, renames);

        // Variables win on a name clash: a variable x of String and an argument x of Int32 give a
        // global x of String. Removing the clashes keeps ToDictionary from throwing on duplicate
        // keys.
        var globalVariables = variables.Union(wfArguments.Where(a => !variables.Keys.Contains(a.Key)), new VariableKeyValuePairComparer())
            .Distinct(new VariableKeyValuePairComparer())
            .ToDictionary(d => d.Key, d => d.Value.Type);

        var referencedAssemblies = _assemblyContainer.GetAssemblies().Where(a => a != null && !a.IsDynamic)
            .GroupBy(a => a.GetName().Name)
            .ToDictionary(a => a.Key, a => a.First());
        
        var context = new WorkflowGeneratorContext(globalVariables, model.NamespaceImports, renames, errors, referencedAssemblies);
        return (wfArguments, globalVariables, context);
    }

    /// <summary>
    /// Comparer implementation used to determine dictionary KeyValuePair elements equality.
    /// </summary>
    private class VariableKeyValuePairComparer : IEqualityComparer<KeyValuePair<string, System.Activities.Variable>>
    {
        public bool Equals(KeyValuePair<string, System.Activities.Variable> x, KeyValuePair<string, System.Activities.Variable> y)
        {
            return x.Key == y.Key;
        }

        public int GetHashCode(KeyValuePair<string, System.Activities.Variable> obj)
        {
            return obj.Key.GetHashCode();
        }
    }

    /// <summary>
    /// An empty sequence gives false. Otherwise the first activity must not be the fallback
    /// activity type. It must also either have its full name listed among the core trigger type
    /// names or expose a public property whose name is in the trigger-specific set. A null FullName
    /// is treated as an empty string.
    /// </summary>
    private bool HasValidTrigger(IList<Activity> sequence)
    {
        if (!sequence.Any())
        {
            return false;
        }

        var firstActivityType = sequence.First().GetType();

        //The fallback was needed, and we try to check if it doesn't have properties present only in triggers
        return firstActivityType != DeserializerUtils.FallbackActivityType
            && (SerializerUtils.CoreTriggerTypeNames.Contains(firstActivityType.FullName ?? "")
               || firstActivityType
                        .GetProperties()
                        .Select(prop => prop.Name)
                        .ToImmutableHashSet()
                        .Intersect(SerializerUtils.TriggerSpecificProps)
                        .Any());
    }

    /// <summary>
    /// The implementation lambda returns the same entry sequence instance each time it is invoked.
    /// </summary>
    private DynamicActivity BuildDynamicActivity(LMYamlModel yamlModel,
        ConcurrentBag<string> errors,
        Sequence entrySequence,
        Dictionary<string, Type> wfVariablesAndArguments,
        ISet<Type> scopedTypes)
    {
        var dynamicActivity = new DynamicActivity
        {
            Implementation = () => entrySequence,
            DisplayName = yamlModel.ProcessName
        };

        var referencedAssemblies = new HashSet<Assembly>();
        var requiredNamespaces = new HashSet<string>();

        // A scoped type adds its namespace and assembly only when the namespace is non-empty and
        // not already imported. Types in already-imported namespaces therefore add no assembly
        // reference here.
        foreach (var scopedType in scopedTypes)
        {
            if (!string.IsNullOrEmpty(scopedType.Namespace)
                && !yamlModel.NamespaceImports.Contains(scopedType.Namespace))
            {
                requiredNamespaces.Add(scopedType.Namespace);
                referencedAssemblies.Add(scopedType.Assembly);
            }
        }

        // Every variable or argument type with a namespace contributes its namespace and assembly,
        // whether or not the namespace is already imported; null types are skipped.
        foreach (var wfVariable in wfVariablesAndArguments)
        {
            if (wfVariable.Value != null && !string.IsNullOrEmpty(wfVariable.Value.Namespace))
            {
                requiredNamespaces.Add(wfVariable.Value.Namespace);
                referencedAssemblies.Add(wfVariable.Value.Assembly);
            }
        }

        var referencedAssembliesList = referencedAssemblies
            .Select(a => new AssemblyReference { Assembly = a, AssemblyName = a.GetName() }).ToList();
        // Each default reference contributes the namespaces of all its exported types, with null
        // namespaces dropped.
        var defaultReferencedAssemblies = CompileUtils.DefaultReferencedAssemblies
            .Select(a => (AssemblyReference)a.Value).Distinct();
        requiredNamespaces.AddRange(
            defaultReferencedAssemblies
            .SelectMany(a => a.Assembly.GetExportedTypes().Select(t => t.Namespace).Where(n => n != null)));

        TextExpression.SetNamespacesForImplementation(dynamicActivity, requiredNamespaces.ToList());
        // A default reference is appended only when its assembly is not already among those
        // collected from the used types.
        TextExpression.SetReferencesForImplementation(dynamicActivity, referencedAssembliesList
            .Union(defaultReferencedAssemblies.Where(a => !referencedAssemblies.Contains(a.Assembly))).ToList()
        );
        // Widening the model's imports here lets PopulateWorkflowArguments resolve argument types
        // against the newly required namespaces.
        yamlModel.NamespaceImports = yamlModel.NamespaceImports.Union(requiredNamespaces);

        PopulateWorkflowArguments(dynamicActivity, yamlModel.Arguments, yamlModel.NamespaceImports, errors,
            _deserializationOptions, _typeNameResolver);
        return dynamicActivity;
    }

    /// <summary>
    /// A model whose type can't be resolved from the imports falls back to inference from usage,
    /// and is skipped with an error if that also fails. Names containing a dot are skipped without
    /// an error.
    /// </summary>
    private IDictionary<string, System.Activities.Variable> GetVariablesFromModel(
        IEnumerable<VariableModel> variableModels,
        IEnumerable<string> namespaceImports,
        LMYamlModel yamlModel,
        ConcurrentBag<string> errors,
        IDictionary<string, string> renamed)
    {
        Dictionary<string, System.Activities.Variable> variables = new();
        foreach (var variableModel in variableModels)
        {
            if (!_typeNameResolver.TryFindType(variableModel.Type ?? "", namespaceImports, out var type))
            {
                type = TryInferTypeFromUsage(variableModel.Name, yamlModel);
                if (type == null)
                {
                    errors.Add($"Could not resolve type {variableModel.Type} for variable {variableModel.Name}");
                    continue;
                }
            }

            if (!variableModel.Name.Contains("."))
            {
                var varName = GetValidVariableName(variableModel);
                // Duplicates are detected on the converted name, so the first definition is kept
                // and later ones only add an error.
                if (variables.ContainsKey(varName))
                {
                    errors.Add("Duplicate variable definition for " + variableModel.Name);
                }
                else
                {
                    if (!new CSharpCodeProvider().IsValidIdentifier(variableModel.Name))
                    {
                        // Maps the original name to its converted form. TryAdd keeps the first
                        // mapping, so an argument processed after a variable with the same
                        // original name does not overwrite it.
                        renamed.TryAdd(variableModel.Name, varName);
                    }

                    variables.Add(varName, System.Activities.Variable.Create(varName, type, VariableModifiers.None));
                }
            }
        }

        return variables;
    }

    /// <summary>
    /// Walks the trigger and the workflow models breadth-first and returns the type implied by the
    /// first parameter whose expression text equals the name exactly. Children are queued only from
    /// models whose own type resolves, so anything nested under an unresolved model is never
    /// visited. Null is returned when nothing matches.
    /// </summary>
    private Type? TryInferTypeFromUsage(string name, LMYamlModel yamlModel)
    {
        var toVisit = new Queue<ActivityModel>();
        if (yamlModel.Trigger != null)
        {
            toVisit.Enqueue(yamlModel.Trigger);
        }

        foreach (var activityModel in yamlModel.Workflow)
        {
            toVisit.Enqueue(activityModel);
        }

        while (toVisit.Count > 0)
        {
            var current = toVisit.Dequeue();
            if (_typeNameResolver.TryFindType(current.Type ?? "", Enumerable.Empty<string>(), out var type))
            {
                foreach (var param in current.Params)
                {
                    if (param.Value is ExpressionModel exp && exp.Value == name)
                    {
                        var prop = type.GetPropertyInfo(param.Key);
                        if (prop != null)
                        {
                            // An Argument property yields its generic type argument, so an
                            // InArgument<String> gives String; a non-generic Argument gives
                            // object, and any other property gives its own type.
                            return prop.PropertyType.IsAssignableTo(typeof(Argument)) ?
                                prop.PropertyType.IsGenericType ? prop.PropertyType.GenericTypeArguments.First() : typeof(object)
                                : prop.PropertyType;
                        }
                    }
                    else if (param.Value is ParameterListParamModel lp)
                    {
                        foreach (var item in lp.Values.OfType<ActivityModel>())
                        {
                            toVisit.Enqueue(item);
                        }
                    }
                    else if (param.Value is ActivityModel act)
                    {
                        toVisit.Enqueue(act);
                    }
                    else if (param.Value is ObjectModel obj)
                    {
                        // Of an object parameter, only the Handler property is followed, whether
                        // it holds a single activity model or a list of them.
                        if (obj.Properties.TryGetValue("Handler", out var handler))
                        {
                            if (handler is ParameterListParamModel handlerList)
                            {
                                foreach (var item in handlerList.Values.OfType<ActivityModel>())
                                {
                                    toVisit.Enqueue(item);
                                }
                            }
                            else if (handler is ActivityModel handlerAct)
                            {
                                toVisit.Enqueue(handlerAct);
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A name that is already a valid C# identifier is returned unchanged. Otherwise the
    /// CodeDom-converted identifier is returned with surrounding whitespace trimmed.
    /// </summary>
    public static string GetValidVariableName(VariableModel model)
    {
        var codeDomProvider = new CSharpCodeProvider();
        if (codeDomProvider.IsValidIdentifier(model.Name))
        {
            return model.Name;
        }
        else
        {
            return codeDomProvider.CreateValidIdentifier(model.Name).TrimStart().TrimEnd();
        }
    }

    /// <summary>
    /// Accepts either a DynamicActivity or an ActivityBuilder and adds each resolvable argument as
    /// a property through dynamic dispatch. Unresolved argument types are reported through
    /// WorkflowUtils.ThrowOrAddError, together with the AbortOnTypeError option, and get no
    /// property.
    /// </summary>
    internal static void PopulateWorkflowArguments(object workflow,
        IEnumerable<ArgumentModel> argumentModels,
        IEnumerable<string> namespaceImports,
        ConcurrentBag<string> errors,
        DeserializationOptions options,
        ITypeNameResolver typeNameResolver)
    {
        //We have two types of workflows ActivityBuilder and DynamicActivity
        if (!(workflow is DynamicActivity || workflow is ActivityBuilder))
        {
            WorkflowUtils.ThrowOrAddError(
                $"{workflow} is not of DynamicActivity type, nor ActivityBuilder. Cannot populate the arguments.",
                options.AbortOnTypeError, errors);
        }

        foreach (var argumentModel in argumentModels)
        {
            if (!typeNameResolver.TryFindType(argumentModel.Type ?? "", namespaceImports, out var type))
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Could not resolve type {argumentModel.Type} for argument {argumentModel.Name}",
                    options.AbortOnTypeError, errors);
            }
            else
            {
                // Argument.Create picks the argument class from the direction, so a String In
                // argument yields an InArgument<String>. The property's Type is that runtime
                // argument type, not the bare resolved type.
                var argument = Argument.Create(type, argumentModel.Direction);
                (workflow as dynamic).Properties.Add(new DynamicActivityProperty
                {
                    Name = GetValidVariableName(argumentModel),
                    Type = argument.GetType(),
                    Value = argument
                });
            }
        }
    }
}
