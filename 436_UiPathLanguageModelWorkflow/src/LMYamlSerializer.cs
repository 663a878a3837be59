/*
 * Converts a Windows Workflow definition into an LMYamlModel by reflecting over activities and
 * their public properties. For a whole ActivityBuilder it first settles the process name and
 * packages from the project file, gathers every variable and argument, and computes namespace
 * imports. It then serializes any trigger, walks the root Sequence, and finally runs VB-to-C#
 * expression conversion. Each activity becomes an ActivityModel whose Params are built property by
 * property, recursing into nested activities, delegates, collections, dictionaries and plain
 * objects. A per-instance object cache, a truncation map and an error bag are shared across calls,
 * while the context carries the scoped-variable stack and the set of activities already processed.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Activities.XamlIntegration;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Utils;
using Expression = System.Linq.Expressions.Expression;
using TypeExtensions = UiPath.LanguageModel.Workflow.Extensions.TypeExtensions;

namespace UiPath.LanguageModel.Workflow;

public class LMYamlSerializer : ILMYamlSerializer
{
    /// <summary>
    /// Property names dropped from every workflow activity when SimulateModelOutput is on, together
    /// with SerializerUtils.TriggerSpecificProps; IsPropertySkippable applies this list only to
    /// activities, not to nested plain objects.
    /// </summary>
    public static readonly IList<string> SimulateIgnoredActivityParamNames = new List<string>
    {
        "CacheId",
        "CanInduceIdle",
        "Constraints",
        "Id",
        "ImplementationVersion",
        "ParentResourceKey",
        "ResourceKey",
        "BindingsKey",
        "BindingsVersion",
        "UseConnectionService",
        "BindingsJson",
        "RequiredScopes",
        "ConnectionId",
        "Configuration",
        "Connector"
    };

    /// <summary>
    /// Activity types whose properties are not turned into params. ConvertToActivityModelAsync
    /// still sets their type, name and id and still runs the visitor on them. Matching is by exact
    /// type, so a subclass of Flowchart is not skipped.
    /// </summary>
    private static List<Type> ActivitiesToBeSkippedForNow = new List<Type>
        { typeof(Flowchart), typeof(StateMachine) };

    /// <summary>
    /// Display names that mark a Sequence as implicit: the default name a new Sequence gets, and
    /// the empty string. A Sequence-valued property whose name is one of these has its children
    /// inlined into a list instead of being kept as its own nested activity.
    /// </summary>
    private static readonly IEnumerable<string> ImplicitSequenceDisplayNames = new List<string>
        { new Sequence().DisplayName, string.Empty };

    /// <summary>
    /// Cache from a property value object to the model produced for it, keyed by the values' own
    /// equality. A null entry means conversion of that object has started but finished nothing yet,
    /// which breaks cycles; a non-null entry is reused when the same object appears again. It
    /// belongs to the instance, so entries survive across serialization calls.
    /// </summary>
    private readonly ConcurrentDictionary<object, object> _serializedProperties = new();

    /// <summary>
    /// Maps each literal model that was shortened for length to its full text, so
    /// ConvertToActivityModelAsync can put the full text back when the activity is the current one
    /// or is listed in TruncateIgnoredIds. It is emptied at the end of every activity conversion.
    /// </summary>
    private readonly ConcurrentDictionary<IValueParameterModel, string> _truncatedPreviousValues = new();

    private readonly ICodeConverterService _codeConverter;

    private readonly IActivityModelVisitor _activityModelVisitor;

    private readonly ITypeNameResolver _typeNameResolver;

    private readonly IAssemblyContainer _assemblyContainer;

    private readonly
        Models.SerializationOptions
        _options = new();

    /// <summary>
    /// Messages collected from every step and returned with each result; nothing clears it, so a
    /// reused serializer also returns errors from earlier calls.
    /// </summary>
    private readonly ConcurrentBag<string> _errors = new();

    /// <summary>
    /// Model built by the ActivityBuilder overload; each such call replaces it, and it is also
    /// handed to the activity visitor during conversion.
    /// </summary>
    private Models.LMYamlModel _serializedModel;

    //will get filled out based on the options and serialized workflows
    private IEnumerable<string> _namespaceImports = new List<string>();

    /// <summary>
    /// Assigned only when the project file names a language, and that text must match an enum
    /// member name exactly for Enum.Parse to succeed.
    /// </summary>
    private Models.AutopilotExpressionLanguage _expressionLanguage;

    public LMYamlSerializer(ITypeNameResolver typeNameResolver, IActivityModelVisitor activityModelVisitor,
        ICodeConverterService codeConverter, Models.SerializationOptions options, IAssemblyContainer assemblyContainer)
    {
        _options = options;
        _codeConverter = codeConverter;
        _typeNameResolver = typeNameResolver;
        _activityModelVisitor = activityModelVisitor;
        _assemblyContainer = assemblyContainer;
    }

    /// <summary>
    /// Registers the given providers and options with ServiceRegistry and resolves the serializer
    /// from that provider, instead of calling the constructor directly.
    /// </summary>
    public static ILMYamlSerializer CreateSerializer(IMetadataReferenceProvider metadataProvider,
        IAssemblyContainer assemblyContainer, IActivityModelVisitor activityModelVisitor,
        Models.SerializationOptions options)
    {
        return ServiceRegistry
            .RegisterForSerializer(metadataProvider, assemblyContainer, activityModelVisitor, options)
            .GetRequiredService<ILMYamlSerializer>();
    }

    /// <summary>
    /// Gathers only the variables declared directly on this Sequence, keyed by name. With duplicate
    /// names the first declared type wins, because TryAdd ignores later keys. Nested sequences are
    /// not visited here.
    /// </summary>
    private static ConcurrentDictionary<string, Type> CollectSequenceVariables(Sequence sequence)
    {
        ConcurrentDictionary<string, Type> scopedVariables = new();
        foreach (Variable variable in sequence.Variables)
        {
            scopedVariables.TryAdd(variable.Name, variable.Type);
        }

        return scopedVariables;
    }

    /// <summary>
    /// Serializes a whole workflow definition. Any exception from a step is caught and recorded as
    /// text, so the call returns a result holding whatever was built so far plus the error list
    /// instead of throwing.
    /// </summary>
    public async Task<Models.LMYamlGenerationResult> SerializeAsModelAsync(ActivityBuilder activityBuilder,
        bool callCacheMetadata = false)
    {
        _serializedModel = new Models.LMYamlModel();
        try
        {
            // A missing implementation is treated as an empty Sequence, so a workflow with no body
            // still yields a model; any other root type is rejected.
            Activity entrySequence = activityBuilder.Implementation ?? new Sequence();
            if (entrySequence is not Sequence)
            {
                throw new InvalidOperationException(
                    $"Unsupported activity type: {entrySequence.GetType().FullName}. Only Sequence is supported as a root activity type.");
            }

            // Process name precedence: first the ProcessName option; else, for a builder named
            // "Main" with a project file, the name parsed from that file; else the builder's own
            // name. Example: a builder named "Main" with no ProjectJsonPath keeps "Main".
            if (!string.IsNullOrEmpty(_options.ProcessName))
            {
                _serializedModel.ProcessName = _options.ProcessName;
            }
            else
            {
                _serializedModel.ProcessName = activityBuilder.Name == "Main" &&
                                               !string.IsNullOrEmpty(_options.ProjectJsonPath)
                    ? SerializerUtils.ParseProcessName(_options.ProjectJsonPath)
                    : activityBuilder.Name;
            }

            // Failures while reading packages or the language, including an unknown language name,
            // are handled here so the rest of serialization still runs.
            try
            {
                if (!string.IsNullOrEmpty(_options.ProjectJsonPath))
                {
                    (_serializedModel.Packages, var language, var targetFramework) =
                        WorkflowUtils.ParseDependencyPackages(_options.ProjectJsonPath);
                    if (!string.IsNullOrEmpty(language))
                    {
                        _expressionLanguage =
                            (Models.AutopilotExpressionLanguage)Enum.Parse(
                                typeof(Models.AutopilotExpressionLanguage), language);
                    }

                    // Union merges project packages with the default packages, so an entry present
                    // in both lists appears only once.
                    _serializedModel.Packages =
                        _serializedModel.Packages.Union(_options.DefaultPackages).ToList();
                }
                else
                {
                    _serializedModel.Packages = _options.DefaultPackages.ToList();
                }
            }
            catch (Exception e)
            {
                WorkflowUtils.ThrowOrAddError(e.Message, _options.AbortOnInvalidWorkflow, _errors);
            }

            // Clears conversion lists left over from an earlier call before any new expressions
            // are collected.
            _codeConverter.ClearConversionLists();
            //detect variables for all activities in the project
            _serializedModel.Variables = FindAllVariables((Sequence)entrySequence, callCacheMetadata);
            // Arguments come from the builder's declared properties, not from walking the activity
            // tree.
            _serializedModel.Arguments = FindWorkflowArguments(activityBuilder);

            // Runs metadata caching again on the root before namespace detection; it does nothing
            // when callCacheMetadata is false.
            CacheMetadata(entrySequence, callCacheMetadata);
            _namespaceImports = DetectNamespaceImports(activityBuilder);

            // In simulate mode the imports are still computed and passed to the context, but they
            // are left out of the output model.
            if (!_options.SimulateModelOutput)
            {
                _serializedModel.NamespaceImports = _namespaceImports;
            }

            // Non-null, non-dynamic loaded assemblies keyed by simple name. When several share a
            // name, the first one returned by the container is kept; for example, two loaded
            // copies of the same assembly name give a single entry.
            Dictionary<string, Assembly> usedAssemblies =
                _assemblyContainer.GetAssemblies()
                    .Where((a) => a != null && !a.IsDynamic)
                    .GroupBy(a => a.GetName().Name)
                    .ToDictionary(a => a.Key, a => a.First());

            Models.LMYamlSerializerContext context = new(_namespaceImports, usedAssemblies)
            {
                ActivityBuilder = activityBuilder,
            };

            // Root scope: variables of the root Sequence plus the workflow arguments. Variables go
            // in first and TryAdd keeps existing keys, so a variable shadows an argument with the
            // same name.
            var rootScopedVariables = CollectSequenceVariables((Sequence)entrySequence);
            foreach (Models.ArgumentModel argument in _serializedModel.Arguments)
            {
                rootScopedVariables.TryAdd(argument.Name, argument.ClrType);
            }

            // The root scope is pushed before trigger detection, so trigger conversion already
            // sees root variables and arguments in scope.
            context.ScopedVariables.Push(rootScopedVariables);
            // Trigger detection must come before the tree walk: it marks the first activity as
            // processed, so the walk over the root's Activities leaves it out of the workflow
            // list.
            _serializedModel.Trigger = await TryFindTriggerActivityAsync(activityBuilder, context);
            // Fallback trigger when none was found and AutoAddTrigger is set; a missing
            // DefaultTrigger is reported as an error instead of being converted.
            if (_serializedModel.Trigger == null && _options.AutoAddTrigger)
            {
                if (_options.DefaultTrigger == null)
                {
                    WorkflowUtils.ThrowOrAddError("DefaultTrigger option is null, but AutoAddTrigger is true",
                        _options.AbortOnInvalidWorkflow, _errors);
                }
                else
                {
                    _serializedModel.Trigger =
                        await ConvertToActivityModelAsync(_options.DefaultTrigger, context);
                }
            }

            _serializedModel.Workflow = await TrySerializeSequenceTreeAsync((Sequence)entrySequence, context);
            // Conversion runs only after the whole tree was walked, so it covers every expression
            // gathered in the context during serialization.
            await _codeConverter.ConvertExpressionsFromVBToCSharp(context);
            // Variables introduced during conversion are appended to the model with their closed
            // generic type names and CLR types.
            if (context.NewVariables.Any())
            {
                foreach (var pair in context.NewVariables)
                {
                    _serializedModel.Variables.Add(new Models.VariableModel()
                    {
                        Name = pair.Key,
                        Type = pair.Value.GetClosedGenericTypeName(),
                        ClrType = pair.Value
                    });
                }
            }
        }
        catch (Exception e)
        {
            _errors.Add(e.ToString());
        }

        return new Models.LMYamlGenerationResult(_serializedModel, _errors);
    }

    /// <summary>
    /// Serializes one activity against a caller-supplied variable scope and set of imports, without
    /// trigger, arguments, packages or process name. A null activity throws before the try block,
    /// so it is not turned into a recorded error.
    /// </summary>
    public async Task<Models.LMYamlGenerationResult> SerializeAsModelAsync(Activity activity,
        IDictionary<string, Type> variablesInScope,
        IEnumerable<string> importedNamespaces)
    {
        if (activity == null) throw new ArgumentNullException(nameof(activity));
        Models.LMYamlModel result = new();
        try
        {
            _codeConverter.ClearConversionLists();
            // Output variables mirror the supplied scope; unlike the builder overload, ClrType is
            // not set on them.
            result.Variables = variablesInScope.Select(pair => new Models.VariableModel()
            {
                Name = pair.Key,
                Type = pair.Value.GetClosedGenericTypeName()
            }).ToList();
            var usedAssemblies = _assemblyContainer.GetAssemblies()
                .Where((a) => a != null && !a.IsDynamic)
                .GroupBy(a => a.GetName().Name)
                .ToDictionary(a => a.Key, a => a.First());
            Models.LMYamlSerializerContext context = new(importedNamespaces, usedAssemblies);
            // The supplied variables form the single outer scope while the activity is converted.
            context.ScopedVariables.Push(new(variablesInScope));
            // The workflow list always has exactly one entry; after a conversion failure that
            // entry is an empty ActivityModel.
            result.Workflow = new List<Models.ActivityModel>
            {
                await TrySerializeActivityAsync(activity, context)
            };
            await _codeConverter.ConvertExpressionsFromVBToCSharp(context);
        }
        catch (Exception e)
        {
            _errors.Add(e.ToString());
        }

        return new Models.LMYamlGenerationResult(result, _errors);
    }

    /// <summary>
    /// Wraps conversion so that a failure is reported and replaced by an empty model, keeping the
    /// caller's list shape intact instead of propagating the exception.
    /// </summary>
    private async Task<Models.ActivityModel> TrySerializeActivityAsync(Activity activity,
        Models.LMYamlSerializerContext context)
    {
        try
        {
            return await ConvertToActivityModelAsync(activity, context);
        }
        catch (Exception e)
        {
            WorkflowUtils.ThrowOrAddError(e.Message, _options.AbortOnInvalidWorkflow, _errors);
            return new Models.ActivityModel();
        }
    }

    /// <summary>
    /// If the visitor marked the root Sequence as the current activity, the root itself is returned
    /// as the only item. Otherwise the root wrapper is dropped and its "Activities" param list is
    /// returned. A root with no children has no such param and yields an empty list.
    /// </summary>
    private async Task<IEnumerable<Models.ActivityModel>> TrySerializeSequenceTreeAsync(Sequence entrySequence,
        Models.LMYamlSerializerContext context)
    {
        Models.ActivityModel serializedActivity = await ConvertToActivityModelAsync(entrySequence, context);

        return serializedActivity.CurrentActivity == true
            ? [serializedActivity]
            : ((serializedActivity.Params.TryGetValue("Activities", out var activitiesParam) ? activitiesParam : null) as Models.ParameterListParamModel)?.Values.Cast<Models.ActivityModel>() ??
              [];
    }

    //traverses the whole tree and collects all the arguments
    internal IEnumerable<Models.ArgumentModel> FindWorkflowArguments(ActivityBuilder activityBuilder)
    {
        IList<Models.ArgumentModel> arguments = new List<Models.ArgumentModel>();
        foreach (DynamicActivityProperty arg in activityBuilder.Properties)
        {
            // In simulate mode, argument names that belong to triggers are left out.
            if (_options is { SimulateModelOutput: true } &&
                SerializerUtils.TriggerSpecificProps.Contains(arg.Name))
            {
                continue;
            }

            // Each argument type must be generic with exactly one type argument, such as
            // InArgument<string>. On the first that is not, the error is reported and the
            // arguments gathered so far are returned; later properties are not examined.
            if (!arg.Type.IsGenericType || arg.Type.GenericTypeArguments.Length != 1)
            {
                WorkflowUtils.ThrowOrAddError(@$"Invalid activity argument type: {arg.Type.FullName}.",
                    _options.AbortOnInvalidWorkflow,
                    _errors);
                return arguments;
            }

            Models.ArgumentModel serializedArgument = new()
            {
                Name = arg.Name,
                Type = arg.Type.GetGenericArguments()[0].GetClosedGenericTypeName(),
                ClrType = arg.Type.GetGenericArguments()[0],
                Direction = ArgumentDirection.InOut
            };

            // Direction comes from the non-generic base class: InArgument<T> derives from
            // InArgument and OutArgument<T> from OutArgument, while InOutArgument<T> matches
            // neither and keeps InOut.
            if (arg.Type.BaseType == typeof(InArgument))
            {
                serializedArgument.Direction = ArgumentDirection.In;
            }
            else if (arg.Type.BaseType == typeof(OutArgument))
            {
                serializedArgument.Direction = ArgumentDirection.Out;
            }

            arguments.Add(serializedArgument);
        }

        return arguments;
    }

    /// <summary>
    /// Collects every variable in the tree by mutual recursion of the two local functions:
    /// CollectVariables reads an activity's Collection&lt;Variable&gt; properties and then calls
    /// TraverseChildren, which lists that activity's children and calls CollectVariables on each.
    /// Names are not deduplicated, so a name declared in two scopes appears twice.
    /// </summary>
    internal IList<Models.VariableModel> FindAllVariables(Sequence entrySequence, bool callCacheMetadata)
    {
        List<Models.VariableModel> detectedVariables = new();
        CacheMetadata(entrySequence, callCacheMetadata);
        //traverse self
        CollectVariables(entrySequence);
        return detectedVariables;

        void TraverseChildren(Activity root)
        {
            CacheMetadata(root, callCacheMetadata);
            //The root can be indexed if it wasn't flagged as Implementation
            try
            {
                // Children that belong to the root's own implementation are skipped, so only
                // variables visible in the authored workflow are gathered. An exception while
                // listing children is swallowed, which stops the walk below that node but keeps
                // what was already found.
                foreach (Activity node in WorkflowInspectionServices.GetActivities(root))
                {
                    if (WorkflowUtils.IsImplementationChild(root, node)) continue;
                    CollectVariables(node);
                }
            }
            catch
            {
                // ignored
            }
        }

        void CollectVariables(Activity root)
        {
            if (root == null) return;
            // Every public property is checked, so any property holding a Collection<Variable>
            // counts, not only one named Variables.
            foreach (PropertyInfo prop in root.GetType().GetProperties())
            {
                _ = prop.PropertyType; //get type info of prop

                //if it's a Collection then look for variables
                if (prop.GetValue(root) is Collection<Variable> vars)
                {
                    foreach (Variable variable in vars)
                    {
                        // Clearing Default changes the workflow passed in; these variables keep no
                        // default after this call.
                        variable.Default =
                            null; //the default is a nested activity and can mess the detection logic
                        detectedVariables.Add(new Models.VariableModel()
                        {
                            Name = variable.Name,
                            Type = variable.Type.GetClosedGenericTypeName(),
                            ClrType = variable.Type
                        });
                    }
                }
            }

            //traverse further
            TraverseChildren(root);
        }
    }

    /// <summary>
    /// Optional metadata caching; exceptions from the workflow runtime are swallowed so workflows
    /// that fail validation can still be walked.
    /// </summary>
    public static void CacheMetadata(Activity root, bool callCacheMetadata)
    {
        if (!callCacheMetadata) return;
        try
        {
            WorkflowInspectionServices.CacheMetadata(root);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// The trigger is the first activity of the root Sequence, taken only when
    /// SerializerUtils.HasTriggerActivity reports one for the builder. Returns null for an empty
    /// root or when there is no trigger.
    /// </summary>
    internal async Task<Models.ActivityModel> TryFindTriggerActivityAsync(ActivityBuilder activityBuilder,
        Models.LMYamlSerializerContext context)
    {
        Sequence entrySequence = (Sequence)activityBuilder.Implementation ?? new Sequence();
        if (entrySequence.Activities.Count == 0)
        {
            return null;
        }

        var firstActivity = entrySequence.Activities.First();
        Models.ActivityModel triggerActivity = null;
        if (SerializerUtils.HasTriggerActivity(activityBuilder))
        {
            triggerActivity = await ConvertToActivityModelAsync(firstActivity, context);
            // Recording it as processed keeps the later tree walk from emitting the trigger a
            // second time inside the workflow list.
            context.ProcessedActivities.Add(firstActivity);
        }

        return triggerActivity;
    }

    /// <summary>
    /// Converts one activity: pushes its variable scope if it is a Sequence with variables, fills
    /// Params from its properties, runs the visitor, settles truncated values and pops the scope.
    /// Params are built before the visitor runs, so the visitor receives a filled model.
    /// </summary>
    internal async Task<Models.ActivityModel> ConvertToActivityModelAsync(Activity activity,
        Models.LMYamlSerializerContext context)
    {
        // Records whether this call pushed a scope, so the pop at the end removes only a scope
        // this call added.
        var scopedVarsPushed = false;
        // this conditional bit collects scoped variables of sequences (activities like if, while, using, etc. are not affected)
        if (activity is Sequence && CollectSequenceVariables((Sequence)activity) is { IsEmpty: false } ss)
        {
            context.ScopedVariables.Push(ss);
            scopedVarsPushed = true;
        }

        Models.ActivityModel result = new()
        {
            Type = activity.GetType().GetClosedGenericTypeName(),
            DisplayName = activity.DisplayName ?? activity.GetType().GetClosedGenericTypeName(true),
            Thought = activity.DisplayName ?? activity.GetType().GetClosedGenericTypeName(true)
        };

        if (_options.IncludeActivityIds)
        {
            result.Id = WorkflowViewState.GetIdRef(activity);
        }

        if (!ActivitiesToBeSkippedForNow.Contains(activity.GetType()))
        {
            await AddAllPropertiesAsParamsAsync(activity, result.Params, context);
        }

        await _activityModelVisitor.VisitAsync(activity, result, context, _serializedModel);

        // Full text is restored for the current activity or one listed in TruncateIgnoredIds.
        // Nested conversions clear the same map when they finish, so the entries restored here are
        // those truncated after the last nested conversion returned.
        if (result.CurrentActivity == true || _options.TruncateIgnoredIds.Contains(activity.Id))
        {
            foreach (var pair in _truncatedPreviousValues)
            {
                pair.Key.Value = pair.Value;
            }
        }

        // Cleared whether or not values were restored, so truncations never carry over to the next
        // activity.
        _truncatedPreviousValues.Clear();

        if (scopedVarsPushed) context.ScopedVariables.TryPop(out _);

        return result;
    }

    /// <summary>
    /// Turns each public property of target into a parameter in bag. The order of cases matters:
    /// activity collections first, then Sequences, then anything writable or enumerable, split by
    /// runtime type. Read-only properties that are not enumerable fall to the default case and are
    /// dropped. A failure on one property is reported and the loop goes on.
    /// </summary>
    private async Task AddAllPropertiesAsParamsAsync(object target,
        IDictionary<string, Models.ParameterModel> bag, Models.LMYamlSerializerContext context)
    {
        foreach (PropertyInfo prop in target?.GetType().GetProperties() ?? Enumerable.Empty<PropertyInfo>())
        {
            try
            {
                if (IsPropertySkippable(target, prop, bag)) continue;

                // Null values were already skipped above, so propValue here is never null.
                var propValue = prop.GetValue(target);
                var runtimeType = propValue.GetType();

                // Registering a null placeholder before converting means a reference back to this
                // same object during the recursion is skipped by IsPropertySkippable instead of
                // looping.
                if (!runtimeType.IsStringifiable()) _serializedProperties.TryAdd(propValue, null);

                switch (propValue)
                {
                    case not null
                        when WorkflowUtils.IsWorkflowActivityEnumerable(propValue):
                    {
                        // cast value as an IEnumerable of Activity
                        var activities = (IEnumerable<Activity>)propValue;
                        // An empty activity collection produces no param; continue also skips the
                        // cache update, so the placeholder stays null.
                        if (!activities.Any()) continue;
                        // Activities already marked processed, such as the trigger, are filtered
                        // out first. Results keep source order because Task.WhenAll returns them
                        // in the order of its input.
                        bag.TryAdd(prop.Name,
                            new Models.ParameterListParamModel
                            {
                                Values = await Task.WhenAll(activities.Where((ca) => !context.ProcessedActivities.Contains(ca))
                                    .Select(activity => ConvertToActivityModelAsync(activity, context))
                                    .ToList())
                            });
                        break;
                    }
                    case not null
                        when runtimeType.IsAssignableTo(typeof(Sequence)):
                    {
                        // cast value as an Sequence of Activity
                        var activity = (Sequence)propValue;
                        var nested = activity.Activities;

                        if (!nested.Any()) continue;
                        // Implicit sequences, or every sequence in simulate mode, are flattened so
                        // their children become the param's list. Example: a body Sequence named
                        // "Sequence" with two children gives a two-item list, while one named
                        // "Login" becomes a single nested ActivityModel.
                        if (ImplicitSequenceDisplayNames.Contains((activity).DisplayName) ||
                            _options.SimulateModelOutput)
                        {
                            // the list of activities from the nested sequence will be merged to the current list of activities
                            bag.TryAdd(prop.Name,
                                new Models.ParameterListParamModel
                                {
                                    Values = await Task.WhenAll(nested.Where((ca) => !context.ProcessedActivities.Contains(ca))
                                        .Select(activity => ConvertToActivityModelAsync(activity, context))
                                        .ToList())
                                });
                        }
                        else
                        {
                            // nested sequence if any have their own DisplayName and are kept separate
                            bag.TryAdd(prop.Name, await ConvertToActivityModelAsync(activity, context));
                        }

                        break;
                    }
                    case not null
                        when prop.CanWrite || runtimeType.IsEnumerableNonString():
                    {
                        // handle all cases
                        switch (runtimeType)
                        {
                            case not null
                                when WorkflowUtils.IsOrWrapsExpression(runtimeType):
                            {
                                //known case of class that holds an Expression value
                                var expression = await ConvertExpressionToParamModel(prop.PropertyType,
                                    runtimeType, prop.Name, propValue, context);
                                // Under SkipNull a null result means the expression text was
                                // empty, so no param is written.
                                if (expression == null && _options is { SkipNull: true }) continue;
                                bag.TryAdd(prop.Name, expression);
                                break;
                            }
                            case not null
                                when runtimeType.IsAssignableTo(typeof(ActivityDelegate)):
                            {
                                // The delegate handler writes its own entry under the property
                                // name into bag.
                                await ProcessActivityDelegateBodyAsync(propValue, bag, context,
                                    prop.Name);
                                break;
                            }
                            case not null
                                when WorkflowUtils.IsWorkflowActivity(runtimeType):
                            {
                                Models.ActivityModel innerAct =
                                    await ConvertToActivityModelAsync((Activity)propValue, context);

                                // Simulate mode wraps a single nested activity in a one-item list,
                                // giving it the same shape as a sequence body.
                                if (_options is { SimulateModelOutput: true })
                                {
                                    bag.TryAdd(prop.Name, new Models.ParameterListParamModel
                                        { Values = [innerAct] });
                                }else bag.TryAdd(prop.Name, innerAct);

                                break;
                            }
                            //simple type contains IDictionary<string,string>
                            case not null
                                when IsSerializableDictionary(runtimeType):
                            {
                                Models.ObjectModel objectModel =
                                    await ConvertDictionaryToObjectModelAsync((IDictionary)propValue, context);
                                // An empty dictionary is dropped only under SkipNull; otherwise an
                                // empty object is emitted.
                                if (objectModel.Properties.Count == 0 && _options is { SkipNull: true }) continue;
                                bag.TryAdd(prop.Name, objectModel);
                                break;
                            }
                            case not null
                                when runtimeType.IsStringifiable():
                            {
                                var param = ConvertStringifiableToValueModel(prop.PropertyType, propValue);
                                if (string.IsNullOrEmpty(param.Value) && _options is { SkipNull: true }) continue;
                                bag.TryAdd(prop.Name, param);
                                break;
                            }
                            case not null
                                when runtimeType.IsEnumerableNonString():
                            {
                                IEnumerable enumerableProp = (IEnumerable)propValue;
                                Models.ParameterListParamModel paramList =
                                    await ConvertEnumerableToParamListAsync(enumerableProp, prop.PropertyType, context);
                                if (!paramList.Values.Any() && _options is { SkipNull: true }) continue;
                                bag.TryAdd(prop.Name, paramList);
                                break;
                            }
                            case not null
                                when runtimeType.IsInstantiable():
                            {
                                // Plain objects recurse through AddAllPropertiesAsParamsAsync; the
                                // type is annotated only when declared and runtime types differ in
                                // the way RequiresTypeAnnotation checks.
                                await AddNestedObjectToBagAsync(bag, prop.Name, propValue, context,
                                    RequiresTypeAnnotation(prop.PropertyType, runtimeType));
                                break;
                            }
                            case not null
                                when runtimeType.IsSerializableValueType():
                            {
                                AddSerializableValueTypeToBag(bag, prop.Name, propValue);
                                break;
                            }
                            // Fallback for types with a TypeConverter: the converter must convert
                            // both from and to string so the value can round-trip. The output is
                            // an object holding the invariant string under "source" and the
                            // converter's type under "__type".
                            case not null
                                when runtimeType.HasTypeConverter(out var typeConverter):
                            {
                                if (!(typeConverter.CanConvertFrom(typeof(string)) &&
                                      typeConverter.CanConvertTo(typeof(string))))
                                {
                                    WorkflowUtils.ThrowOrAddError(
                                        $"Unsupported type converter: {typeConverter}. " +
                                        $"The only supported source type is string.",
                                        _options.AbortOnUnsupportedTypes, _errors);
                                    return;
                                }

                                Models.ObjectModel result = new Models.ObjectModel();
                                result.Properties.Add("source", new Models.StringLiteralModel
                                {
                                    Value = typeConverter.ConvertToInvariantString(propValue)
                                });

                                AddTypeAnnotation(typeConverter.GetType(), result.Properties);

                                bag.Add(prop.Name, result);

                                break;
                            }
                            default:
                            {
                                // Passes false as the abort flag, so this case does not depend on
                                // AbortOnUnsupportedTypes.
                                WorkflowUtils.ThrowOrAddError($"The property {prop.Name} type {runtimeType} couldn't be serialized.", false, _errors);
                                break;
                            }
                        }

                        break;
                    }
                    default:
                        continue;
                }

                // update the cache of visited objects
                if (bag.ContainsKey(prop.Name) && !runtimeType.IsStringifiable())
                {
                    // The placeholder is replaced by the produced model only while it is still
                    // null, so later references to the same object reuse this model. Stringifiable
                    // values were never cached.
                    _serializedProperties.TryUpdate(propValue, bag[prop.Name], null);
                }
            }
            catch (Exception e)
            {
                WorkflowUtils.ThrowOrAddError(e.Message, _options.AbortOnInvalidWorkflow, _errors);
            }
        }
    }

    /// <summary>
    /// Converts an expression or expression wrapper through SerializerUtils, passing the code
    /// converter only when ConvertVBExpressions is set. Returns null when the value is empty and
    /// SkipNull is set.
    /// </summary>
    private async Task<IValueParameterModel> ConvertExpressionToParamModel(Type declaredType, Type runtimeType,
        string propName, object value, Models.LMYamlSerializerContext context)
    {
        var result =
            await SerializerUtils.ConvertToParamModelAsync(runtimeType, propName, value, context,
                _options.ConvertVBExpressions ? _codeConverter : null);

        if (string.IsNullOrEmpty(result.Value.Value) && _options is { SkipNull: true })
        {
            return null;
        }

        IValueParameterModel resultValue = result.Value;
        // When the declared type is a base or interface of the runtime type, a plain string
        // literal is first promoted to an ExpressionModel so it can carry __type, since
        // AddTypeAnnotation leaves other model kinds untouched.
        if (RequiresTypeAnnotation(declaredType, runtimeType))
        {
            resultValue = resultValue switch
            {
                Models.StringLiteralModel stringLiteralModel => new Models.ExpressionModel
                {
                    Value = stringLiteralModel.Value
                },

                _ => resultValue
            };
            AddTypeAnnotation(runtimeType, resultValue);
        }

        return resultValue;
    }

    /// <summary>
    /// Decides whether a property is left out. It also returns true after copying a cached model
    /// into bag, since that property then counts as handled.
    /// </summary>
    private bool IsPropertySkippable(object target, PropertyInfo prop,
        IDictionary<string, Models.ParameterModel> bag)
    {
        var value = prop.GetValue(target, null);

        if (target is Activity)
        {
            // The display name is stored on the ActivityModel itself and variables are gathered by
            // FindAllVariables, so neither becomes a param.
            if (prop.Name == "DisplayName" || prop.Name == "Variables")
            {
                return true;
            }
        }
        if (value == null ||
            WorkflowUtils.HasAutopilotIgnored(prop) ||
            WorkflowUtils.HasAutopilotForceValue(prop) ||
            WorkflowUtils.IsObsolete(prop))
        {
            return true;
        }

        // When an Argument-typed property has a name already present in bag, the entry added first
        // is kept.
        if (bag.ContainsKey(prop.Name) &&
            prop.PropertyType.IsAssignableTo(typeof(Argument)))
        {
            return true;
        }

        // Simulate mode drops fixed bookkeeping names and trigger-specific names from activities
        // only, not from nested plain objects.
        if (WorkflowUtils.IsWorkflowActivity(target.GetType()) &&
            _options.SimulateModelOutput &&
            (SimulateIgnoredActivityParamNames.Contains(prop.Name) ||
             SerializerUtils.TriggerSpecificProps.Contains(prop.Name)))
        {
            return true;
        }

        // type analysis
        if (value is Type) return true;
        // On a cache hit a non-null model is reused under this property's name. A null placeholder
        // means the object is still being converted further up the recursion, so the property is
        // skipped to avoid a cycle.
        if (_serializedProperties.TryGetValue(value, out var valueParameterModel))
        {
            if (valueParameterModel != null)
                bag.TryAdd(prop.Name, (Models.ParameterModel)valueParameterModel);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A dictionary qualifies when its first generic argument, the key type, is stringifiable,
    /// since keys become property names through ToString.
    /// </summary>
    private static bool IsSerializableDictionary(Type propType)
    {
        return propType.IsAssignableTo(typeof(IDictionary)) &&
               propType.GetGenericArguments()[0].IsStringifiable();
    }

    /// <summary>
    /// True when the runtime type is instantiable or stringifiable and either strictly subclasses
    /// the declared type or implements the declared interface, matched by interface name, unless
    /// the declared type derives from Argument. Example: declared object with any such runtime
    /// class gives true; identical declared and runtime types give false because IsSubclassOf
    /// excludes equality.
    /// </summary>
    private bool RequiresTypeAnnotation(Type lhsType, Type rhsType)
    {
        if (rhsType.IsInstantiable() || rhsType.IsStringifiable())
        {
            if (lhsType.IsInterface && rhsType.GetInterface(lhsType.Name) != null ||
                rhsType.IsSubclassOf(lhsType))
            {
                return !lhsType.IsSubclassOf(typeof(Argument));
            }
        }

        return false;
    }

    /// <summary>
    /// Serializes a value through the converter named on its TypeConverterAttribute: the name is
    /// resolved with the current namespace imports, an instance is created, and the value is
    /// written as an invariant string under "source" with the converter's type under "__type".
    /// </summary>
    private void AddSerializableValueTypeToBag(IDictionary<string, Models.ParameterModel> targetBag,
        string propName, object obj)
    {
        Models.ObjectModel objectModel = new Models.ObjectModel();

        string converterTypeName = obj.GetType().GetCustomAttribute<TypeConverterAttribute>().ConverterTypeName;

        if (!_typeNameResolver.TryFindType(converterTypeName, _namespaceImports, out var converterType))
        {
            WorkflowUtils.ThrowOrAddError($"Failed to resolve the type converter type: {converterTypeName}.",
                _options.AbortOnUnsupportedTypes, _errors);
            return;
        }

        var typeConverter = (TypeConverter)Activator.CreateInstance(converterType);

        if (!(typeConverter.CanConvertFrom(typeof(string)) && typeConverter.CanConvertTo(typeof(string))))
        {
            WorkflowUtils.ThrowOrAddError(
                $"Unsupported type converter: {converterTypeName}. " +
                $"The only supported source type is string.",
                _options.AbortOnUnsupportedTypes, _errors);
            return;
        }

        objectModel.Properties.Add("source", new Models.StringLiteralModel
        {
            Value = typeConverter.ConvertToInvariantString(obj)
        });

        AddTypeAnnotation(converterType, objectModel.Properties);

        targetBag.Add(propName, objectModel);
    }

    /// <summary>
    /// Builds an ObjectModel from the nested object's own properties; under SkipNull an object
    /// yielding no properties is omitted.
    /// </summary>
    private async Task AddNestedObjectToBagAsync(IDictionary<string, Models.ParameterModel> targetBag,
        string propName, object nestedObject, Models.LMYamlSerializerContext context, bool annotate = false)
    {
        Models.ObjectModel objectModel = new Models.ObjectModel();
        await AddAllPropertiesAsParamsAsync(nestedObject, objectModel.Properties, context);

        if (objectModel.Properties.Count == 0 && _options is { SkipNull: true })
        {
            return;
        }

        if (annotate)
        {
            AddTypeAnnotation(nestedObject.GetType(), objectModel.Properties);
        }

        targetBag.Add(propName, objectModel);
    }

    /// <summary>
    /// Writes the type's closed generic name into a dictionary's "__type" key, keeping any existing
    /// key, or into an ExpressionModel's __type field; any other target is left unchanged.
    /// </summary>
    private void AddTypeAnnotation(Type toAnnotate, object bag)
    {
        var annotation = new Models.StringLiteralModel { Value = toAnnotate.GetClosedGenericTypeName() };

        if (bag is IDictionary<string, Models.ParameterModel> bagAsDictionary)
        {
            bagAsDictionary.TryAdd("__type", annotation);
        }
        else if (bag is Models.ExpressionModel bagAsExpressionModel)
        {
            bagAsExpressionModel.__type = annotation.Value;
        }
    }

    /// <summary>
    /// Converts each collection item, with the element type derived from the declared property
    /// type. Null items stay as null entries unless SkipNull is set.
    /// </summary>
    private async Task<Models.ParameterListParamModel> ConvertEnumerableToParamListAsync(
        IEnumerable enumerableProp, Type declaredType, Models.LMYamlSerializerContext context)
    {
        List<Models.ParameterModel> paramList = new List<Models.ParameterModel>();
        Models.ParameterListParamModel result = new Models.ParameterListParamModel { Values = paramList };
        Type nestedType = declaredType.GetEnumerableNestedType();
        foreach (object item in enumerableProp)
        {
            if (item == null)
            {
                if (_options is not { SkipNull: true }) paramList.Add(null);
                continue;
            }

            var itemType = item.GetType();
            // Instantiable items are handled in the callback, which appends their ObjectModel to
            // paramList itself; ConvertItemToParamModel then returns null for them, so no item is
            // added twice and the list follows source order.
            var definition = await ConvertItemToParamModel(nestedType, item, async () =>
            {
                Models.ObjectModel objectModel = new Models.ObjectModel();
                await AddAllPropertiesAsParamsAsync(item, objectModel.Properties, context);

                if (objectModel.Properties.Count == 0 && _options is { SkipNull: true })
                {
                    return;
                }

                // Annotation is added only to non-empty objects whose runtime type differs from
                // the element type as RequiresTypeAnnotation defines it.
                if (objectModel.Properties.Count != 0 &&
                    RequiresTypeAnnotation(nestedType, itemType))
                {
                    AddTypeAnnotation(itemType, objectModel.Properties);
                }

                paramList.Add(objectModel);
            }, context);
            if (definition != null) paramList.Add(definition);
        }

        return result;
    }

    /// <summary>
    /// Turns a dictionary into an ObjectModel keyed by each key's ToString; null values become null
    /// entries unless SkipNull is set.
    /// </summary>
    private async Task<Models.ObjectModel> ConvertDictionaryToObjectModelAsync(IDictionary dictionaryProp,
        Models.LMYamlSerializerContext context)
    {
        Models.ObjectModel objectModel = new Models.ObjectModel();

        foreach (var key in dictionaryProp.Keys)
        {
            var resultDict = objectModel.Properties;
            var value = dictionaryProp[key];
            var keyStr = key.ToString();
            if (value == null)
            {
                if (_options is not { SkipNull: true })
                    resultDict.TryAdd(keyStr, null);
                continue;
            }

            // The declared value type is the second generic argument of the dictionary's runtime
            // type; it decides whether values get __type annotations.
            var propValueType = dictionaryProp.GetType().GetGenericArguments()[1];
            var valueType = value.GetType();
            Models.ParameterModel model = await ConvertItemToParamModel(propValueType, value,
                async () =>
                {
                    // Nested objects are written straight into the result under the key; the call
                    // then returns null, so nothing more is added for them below.
                    await AddNestedObjectToBagAsync(objectModel.Properties, keyStr, value,
                        context, RequiresTypeAnnotation(propValueType, valueType));
                }, context);
            if (model != null) resultDict.TryAdd(keyStr, model);
        }

        return objectModel;
    }

    /// <summary>
    /// Dispatches one item by runtime type in a fixed order: collections, stringifiable values,
    /// expressions, then instantiable objects through the callback. It returns null for
    /// instantiable items, unsupported items, and empty values under SkipNull.
    /// </summary>
    private async Task<Models.ParameterModel> ConvertItemToParamModel(Type declaredType, object item,
        Func<Task> HandleInstantiables,
        Models.LMYamlSerializerContext context)
    {
        Type runtimeType = item.GetType();
        if (runtimeType.IsEnumerableNonString())
        {
            Models.ParameterListParamModel paramList =
                await ConvertEnumerableToParamListAsync((IEnumerable)item, declaredType, context);
            if (!paramList.Values.Any() && _options is { SkipNull: true }) return null;
            return paramList;
        }

        if (runtimeType.IsStringifiable())
        {
            // use the runtime type if declared type is not sufficient for reinterpretation
            var param = ConvertStringifiableToValueModel(declaredType, item);
            if (string.IsNullOrEmpty(param.Value) && _options is { SkipNull: true }) return null;
            return param;
        }

        if (WorkflowUtils.IsOrWrapsExpression(runtimeType))
        {
            var param = await ConvertExpressionToParamModel(declaredType, runtimeType, "", item, context);

            if (param == null && _options is { SkipNull: true })
            {
                return null;
            }

            return param;
        }

        if (runtimeType.IsInstantiable())
        {
            await HandleInstantiables();
        }
        else
        {
            WorkflowUtils.ThrowOrAddError($"Unsupported item type ({runtimeType} -> {declaredType}) to serialize.",
                _options.AbortOnUnsupportedTypes,
                _errors);
        }

        return null;
    }

    /// <summary>
    /// Produces a literal, or an ExpressionModel with __type when the runtime type needs
    /// annotation; annotated values are never truncated.
    /// </summary>
    private IValueParameterModel ConvertStringifiableToValueModel(Type targetType, object value)
    {
        Type runtimeType = value.GetType();
        if (RequiresTypeAnnotation(targetType, runtimeType))
        {
            Models.ExpressionModel expression = new Models.ExpressionModel
            {
                Value = value.ToString() ?? ""
            };
            AddTypeAnnotation(runtimeType, expression);
            return expression;
        }

        var literal = value.ToString();
        Models.StringLiteralModel literalModel = new Models.StringLiteralModel
        {
            Value = literal
        };

        // Example: with TruncateLength 10, a 15-character literal becomes its first 10 characters
        // plus "...", and the full text is remembered so it can be restored.
        if (_options is { Truncate: true } && literal.Length > _options.TruncateLength)
        {
            _truncatedPreviousValues.TryAdd(literalModel, literal);
            literal = literal[.._options.TruncateLength] + "...";
            literalModel.Value = literal;
        }

        return literalModel;
    }

    /// <summary>
    /// Serializes and processes an ActivityFunc, ActivityAction or their generic versions to an
    /// ObjectModel containing a collection of arguments (if applicable) and the resulting activity or list of activities
    /// </summary>
    /// <param name="body">The object holding the ActivityFunc, ActivityAction or their generic versions</param>
    /// <param name="delegateParams">Additional parameters relevant to the activity being processed defined in a key-value pairing.
    /// In that context, this particular set of params will represent the nested arguments of the delegate activity</param>
    /// <param name="context">Holds additional runtime information relevant to the project as a whole</param>
    /// <param name="propName">The name of the target property associated with the activity</param>
    private async Task ProcessActivityDelegateBodyAsync(object body, IDictionary<string, Models.ParameterModel> delegateParams,
        Models.LMYamlSerializerContext context, string propName = "Body")
    {
        // Example: ActivityFunc<int, bool> gives argumentCount 1 and returnTypeCount 1;
        // ActivityAction<int, string> gives 2 and 0; a non-generic ActivityAction gives 0 and 0.
        var argumentCount = 0;
        var returnTypeCount = 0;
        var scopedVariables = new ConcurrentDictionary<string, Type>();
        var bodyType = body.GetType();
        var isActivityFunc = bodyType.IsConstructedGenericType &&
                             bodyType.GetGenericTypeDefinition().Name.StartsWith("ActivityFunc");
        
        if (isActivityFunc)
        {
            argumentCount = bodyType.GetGenericArguments().Length - 1;
            returnTypeCount = 1;
        }
        else
        {
            argumentCount = bodyType.IsConstructedGenericType ? bodyType.GetGenericArguments().Length : 0;
        }
        
        Models.ObjectModel activityDelegateBody = new Models.ObjectModel();
        // Only generic delegates get a "variables" list; a non-generic one produces just the
        // handler.
        if (bodyType.IsConstructedGenericType)
        {
            List<Models.ObjectModel> delegateArgs = new List<Models.ObjectModel>();
            
            //we only expect 1 argument
            if (argumentCount == 1 && returnTypeCount == 0)
            {
                // A single-input action exposes its argument under the property name "Argument".
                TryAddDelegateArgument("Argument", body, bodyType, delegateArgs, scopedVariables);
            }
            else
            {
                //get all generic arguments of the body
                var genericArgs = bodyType.GetGenericArguments();
                // An ActivityFunc with one input uses "Argument" and "Result"; the other shapes
                // use numbered properties. Example: ActivityAction<int, string> reads Argument1
                // and Argument2, and ActivityFunc<bool> reads no inputs and only Result.
                if (isActivityFunc && genericArgs.Length == 2)
                {
                    TryAddDelegateArgument("Argument", body, bodyType, delegateArgs, scopedVariables);
                    TryAddDelegateArgument("Result", body, bodyType, delegateArgs, scopedVariables);
                }
                else
                {
                    //Iterate through the list of additional or input arguments that the body-delegate may require
                    //Note that ActivityFunc's final delegate type arg is the "Result" type and not an input argument type 
                    var length = isActivityFunc ? genericArgs.Length - 1 : genericArgs.Length; 
                    for (var i = 0; i < length; i++)
                    {
                        TryAddDelegateArgument($"Argument{i + 1}", body, bodyType, delegateArgs, scopedVariables);
                    }
            
                    if (isActivityFunc)
                    {
                        TryAddDelegateArgument("Result", body, bodyType, delegateArgs, scopedVariables);
                    }
                }
            }
            
            activityDelegateBody.Properties.TryAdd("variables", new Models.ParameterListParamModel
            {
                Values = delegateArgs
            });
            
            // Delegate arguments form their own scope while the handler is serialized, so the
            // handler's conversion sees those names. The scope is pushed only when at least one
            // argument was found and popped at the end under the same condition.
            if (!scopedVariables.IsEmpty) context.ScopedVariables.Push(scopedVariables);
        }

        var handler = bodyType.GetProperty("Handler").GetValue(body);
        var handlerIsSequence = handler.GetType().IsAssignableTo(typeof(Sequence));
        // Outside simulate mode a Sequence handler is flattened into a Handler list, and its
        // display name is kept as a separate DisplayName entry when set.
        if (handlerIsSequence && _options is { SimulateModelOutput: false })
        {
            Sequence sequenceHandler = (Sequence)handler;
            var activities = sequenceHandler.Activities;
            // An empty handler sequence is still converted so its CurrentActivity flag can be
            // checked; it goes into the list only when flagged, otherwise the list stays empty and
            // only a non-empty display name is kept.
            if (!activities.Any())
            {
                //if it's an empty sequence then no need to iterate over its content, but we do need the DisplayName if there's any
                Models.ActivityModel serializedActivity = await ConvertToActivityModelAsync(sequenceHandler, context);
                await _activityModelVisitor.VisitAsync(sequenceHandler, serializedActivity, context);
                List<Models.ActivityModel> asList = new List<Models.ActivityModel>();
                if (serializedActivity.CurrentActivity == true)
                {
                    asList.Add(serializedActivity);
                }
                else if (!string.IsNullOrEmpty(sequenceHandler.DisplayName))
                {
                    activityDelegateBody.Properties.TryAdd("DisplayName", new Models.StringLiteralModel
                    {
                        Value = sequenceHandler.DisplayName
                    });
                }
                activityDelegateBody.Properties.TryAdd("Handler",
                    new Models.ParameterListParamModel { Values = asList });
            }
            else
            {
                activityDelegateBody.Properties.TryAdd("Handler", new Models.ParameterListParamModel
                {
                    Values = await Task.WhenAll(activities.Select(a => ConvertToActivityModelAsync(a, context))
                        .ToList())
                });
                if (!string.IsNullOrEmpty(sequenceHandler.DisplayName))
                {
                    activityDelegateBody.Properties.TryAdd("DisplayName", new Models.StringLiteralModel
                    {
                        Value = sequenceHandler.DisplayName
                    });
                }
            }
        }
        else if (_options is { SimulateModelOutput: true })
        {
            // Simulate mode always emits a list: a Sequence's children, or the single handler
            // activity.
            Activity[] activities = handlerIsSequence ? ((Sequence)handler).Activities.ToArray() : [(Activity)handler];
            activityDelegateBody.Properties.TryAdd("Handler",
                new Models.ParameterListParamModel
                {
                    Values = await Task.WhenAll(activities.Select(a => ConvertToActivityModelAsync(a, context))
                        .ToList())
                });
        }
        else
        {
            // A non-sequence handler outside simulate mode becomes one nested ActivityModel.
            activityDelegateBody.Properties.TryAdd("Handler",
                await ConvertToActivityModelAsync((Activity)handler, context));
        }

        // TryAdd keeps any entry already present under this property name.
        delegateParams.TryAdd(propName, activityDelegateBody);
        
        if (!scopedVariables.IsEmpty) context.ScopedVariables.TryPop(out _);
    }
    
    /// <summary>
    /// Tries to parse, store and build the argument that will be serialized later on
    /// </summary>
    /// <returns>True on success</returns>
    private bool TryAddDelegateArgument(string name, object body, Type bodyType, List<Models.ObjectModel> delegateArgs,
        ConcurrentDictionary<string, Type> scopedVariables)
    {
        // On success a name/type object is recorded for output and the name is added to the
        // delegate's scope; a duplicate name keeps its first type in that scope.
        if (TryParseDelegateArgument(name, bodyType, body, out var argName, out var argType))
        {
            var delegateArgumentObjectModel = Models.ObjectModel.From(new[]
            {
                ("name", (Models.ParameterModel)new Models.StringLiteralModel
                {
                    Value = argName
                }),
                ("type", new Models.StringLiteralModel
                {
                    Value = argType.GetClosedGenericTypeName()
                })
            });
                        
            delegateArgs.Add(delegateArgumentObjectModel);
            scopedVariables.TryAdd(argName, argType);
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Attempts to parse an objects DelegateArgument properties (name, type)
    /// </summary>
    /// <param name="argName">The target DelegateArgument property</param>
    private static bool TryParseDelegateArgument(string argName, Type bodyType, object body, out string name, out Type type)
    {
        // Reads the property named argName, such as "Argument1" or "Result"; if it is unset, the
        // method returns false with a null type and an empty name.
        var arg = (DelegateArgument)bodyType.GetProperty(argName).GetValue(body);
        if (arg == null)
        {
            type = null;
            name = string.Empty;
            return false;
        }
                
        type = arg.Type;
        name = arg.Name;
        return true;
    }

    /// <summary>
    /// Takes the namespaces used by the builder's implementation, merges the default namespaces,
    /// and removes any that match one of the UnusedNamespaces regular expressions. The list is
    /// materialized once, so the filter is not run again on each enumeration.
    /// </summary>
    internal IEnumerable<string> DetectNamespaceImports(ActivityBuilder activityBuilder)
    {
        return TextExpression.GetNamespacesForImplementation(activityBuilder).Union(_options.DefaultNamespaces).Where(
            (ns) =>
            {
                foreach (var regex in _options.UnusedNamespaces)
                {
                    if (Regex.IsMatch(ns, regex)) return false;
                }

                return true;
            }).ToList();
    }
}
