/*
 * Builds Windows Workflow activities and their property values by reflection from a parsed model
 * tree of activity, expression, string-literal, object and list models.
 * TrySetNewActivityFromModelAsync infers an activity type, creates the activity through the
 * dynamic configurator or the factory, and fills it through SetPropertiesBagAsync.
 * SetPropertiesBagAsync sends each parameter, by model kind, to the expression, string-literal,
 * nested-activity, collection or object handlers, and these recurse back into it for nested
 * objects and activities. Every path reads and writes the shared WorkflowGeneratorContext (errors,
 * variables, namespace imports, current activity), so WithWorkflowGeneratorContext must be called
 * before anything else. Failures are thrown or appended to the context's error list, according to
 * AbortOnParameterError or AbortOnTypeError.
 */
using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Collections;
using System.ComponentModel;
using Microsoft.CSharp;
using UiPath.LanguageModel.Workflow.Extensions;
using System.Reflection;
using System.Xaml;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Configurators;

internal class CoreActivityConfigurator : ICoreActivityConfigurator
{
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly IActivityFactoryWrapper _activityFactoryWrapper;
    private readonly IDynamicActivityConfigurator _dynamicActivityConfigurator;
    private readonly DeserializationOptions _deserializationOptions;
    private readonly IActivityDelegateConfigurator _activityDelegateConfigurator;
    private readonly IUIAActivityConfigurator _uiaActivityConfigurator;
    private readonly IActivityTypeInferrer _typeInferrer;
    private readonly ICodeConverterService _codeConvertor;
    private readonly IMetadataReferenceProvider _metadataProvider;

    /// <summary>
    /// Set only through WithWorkflowGeneratorContext, never by the constructor, so it is null until
    /// that call; every conversion path reads Errors, Variables or NamespaceImports from it.
    /// </summary>
    private WorkflowGeneratorContext _context;
    /// <summary>
    /// Returns this same instance so the context can be attached in a call chain before
    /// configuration starts.
    /// </summary>
    public ICoreActivityConfigurator WithWorkflowGeneratorContext(WorkflowGeneratorContext context)
    {
        _context = context;
        return this;
    }

    public CoreActivityConfigurator(
        ITypeNameResolver typeNameResolver,
        IActivityFactoryWrapper activityFactoryWrapper,
        IDynamicActivityConfigurator dynamicActivityConfigurator,
        IUIAActivityConfigurator uiaActivityConfigurator,
        DeserializationOptions deserializationOptions,
        ICodeConverterService codeConvertor,
        IActivityTypeInferrer activityTypeInferrer,
        IMetadataReferenceProvider metadataProvider)
    {
        _typeNameResolver = typeNameResolver;
        _activityFactoryWrapper = activityFactoryWrapper;
        _dynamicActivityConfigurator = dynamicActivityConfigurator;
        _uiaActivityConfigurator = uiaActivityConfigurator;
        _deserializationOptions = deserializationOptions;
        _codeConvertor = codeConvertor;
        _typeInferrer = activityTypeInferrer;
        // The delegate configurator is built here rather than injected, and it receives this
        // instance, so activities inside delegate bodies are configured back through this class.
        _activityDelegateConfigurator = new ActivityDelegateConfigurator(deserializationOptions, this, typeNameResolver);
        _metadataProvider = metadataProvider;
    }

    /// <summary>
    /// Any exception raised while building the activity is recorded as text in _context.Errors and
    /// is not propagated. This includes one rethrown by SetPropertiesBagAsync under
    /// AbortOnParameterError.
    /// </summary>
    public async Task TrySetNewActivityFromModelAsync(ParameterModel model, object target, string targetProperty)
    {
        try
        {
            await SetActivityFromModelAsync(model, target, targetProperty);
        }
        catch (Exception e)
        {
            _context.Errors.Add(e.ToString());
        }
    }

    private async Task SetActivityFromModelAsync(ParameterModel model, object target, string targetProperty)
    {
        // Activity lists are checked first, because a list model is never an ActivityModel and
        // would otherwise be reported as invalid below.
        if (DeserializerUtils.IsListOfActivities(model))
        {
            await SetListOfActivitiesAsync(model, target, targetProperty);
            return;
        }
        if (model is not ActivityModel activityModel)
        {
            WorkflowUtils.ThrowOrAddError($"Invalid activity/list of activities supplied for property: {targetProperty}", _deserializationOptions.AbortOnParameterError, _context.Errors);
            return;
        }

        // A null inferred type ends processing here without adding an error of its own, and
        // nothing is assigned to the target.
        var activityType = await _typeInferrer.TryInferTypeAsync(activityModel, _context);

        if (activityType == null)
        {
            return;
        }

        Activity? activity;
        if (activityModel.IsDynamic)
        {
            activity = await _dynamicActivityConfigurator.ConfigureAsync(activityType, activityModel, _context);
        }
        else
        {
            activity = _activityFactoryWrapper.Create(activityType, _context, activityModel);
        }

        if (activity != null)
        {
            // The context points at this activity while its parameters are applied; nested
            // activities created during SetPropertiesBagAsync overwrite it with themselves.
            _context.CurrentProcessingActivity = activity;
            await SetPropertiesBagAsync(activityModel.Params, activity);
        }
        else
        {
            WorkflowUtils.ThrowOrAddError($"Activity {activityModel.Type} couldn't be created.", _deserializationOptions.AbortOnParameterError, _context.Errors);
            return;
        }

        // Set after the parameters, so this overrides any DisplayName parameter. Thought is used
        // only when DisplayName is the literal "Empty" and Thought is not: Thought "Read file"
        // with DisplayName "Empty" gives "Read file", while both "Empty" gives "Empty".
        activity.DisplayName = activityModel.Thought != "Empty" &&
                               activityModel.DisplayName == "Empty"
            ? activityModel.Thought
            : activityModel.DisplayName;

        // The id reference is attached only when the option is on and the model carries a
        // non-empty id.
        if (_deserializationOptions.IncludeActivityIds && !string.IsNullOrEmpty(activityModel.Id))
        {
            WorkflowViewState.SetIdRef(activity, activityModel.Id);
        }

        // The activity is attached to its parent only after it is fully configured and named.
        SetPropertyFromNewActivity(target, targetProperty, activity);
    }

    private async Task SetListOfActivitiesAsync(ParameterModel newParam, object target, string targetProperty)
    {
        // Cast assumes every list value is an ActivityModel. A different value throws
        // InvalidCastException when the sequence is enumerated by ToList below, and
        // TrySetNewActivityFromModelAsync records that exception.
        var activityModels = ((ParameterListParamModel)newParam)
            .Values
            .Cast<ActivityModel>();

        // Despite its name, this holds the property's type. It is null when the property is not
        // found, and then neither branch below matches, so the list is dropped without an error.
        var targetPropertyValue = target
            .GetType()
            .GetPropertyInfo(targetProperty)
            ?.PropertyType;

        // Consecutive models are merged by the UIA configurator before any of them is turned into
        // an activity.
        activityModels = _uiaActivityConfigurator.CoalesceConsecutiveInvalidSequences(activityModels.ToList(), _context);

        // A slot that holds one activity gets a new Sequence. The Sequence is attached first, and
        // each model is then added to its Activities collection, so a failing child is recorded on
        // its own and the remaining children are still added.
        if (targetPropertyValue == typeof(Activity)
            || targetPropertyValue == typeof(Sequence))
        {
            var sequence = new Sequence();
            SetPropertyFromNewActivity(target, targetProperty, sequence);

            foreach (var activityModel in activityModels)
            {
                await TrySetNewActivityFromModelAsync(activityModel, sequence, "Activities");
            }
        }
        else if (typeof(IEnumerable).IsAssignableFrom(targetPropertyValue))
        {
            foreach (var activityModel in activityModels)
            {
                await TrySetNewActivityFromModelAsync(activityModel, target, targetProperty);
            }
        }
    }

    /// <summary>
    /// Keys starting with "__" carry annotations such as "__type" and are not properties, so they
    /// are skipped, as are null values. A failure rethrows under AbortOnParameterError; otherwise
    /// it is recorded and the loop moves on to the next key.
    /// </summary>
    public async Task SetPropertiesBagAsync(IDictionary<string, ParameterModel> newParams, object target)
    {
        foreach (var newParam in newParams)
        {
            if (newParam.Key.StartsWith("__") || newParam.Value == null)
            {
                continue;
            }

            try
            {
                await SetPropertyFromParamAsync(target, newParam);
            }
            catch (Exception e)
            {
                if (_deserializationOptions.AbortOnParameterError)
                {
                    throw;
                }
                _context.Errors.Add(e.ToString());
            }
        }
    }

    private async Task SetPropertyFromParamAsync(object target, KeyValuePair<string, ParameterModel> newParam)
    {
        // For an expression, the type of a variable it refers to is passed as a hint to the
        // property lookup; other model kinds look the property up by name only.
        Type? targetType = newParam.Value switch
        {
            ExpressionModel expr =>
                DeserializerUtils.TryGetVariableTypeFromExpression(expr.Value, _context),
            _ => null
        };

        var propName = newParam.Key;

        var targetProp = TypeUtils.GetPropertyInfo(
            target, propName,
            varType: targetType);

        if (targetProp == null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to set {propName} on {target?.GetType().FullName}. " +
                $"The target property couldn't be found.",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
            return;
        }

        // Ignored and obsolete properties are skipped silently. Read-only properties are still
        // accepted for list and object models, because the list path can fill an existing
        // collection in place.
        if (WorkflowUtils.HasAutopilotIgnored(targetProp) ||
            WorkflowUtils.IsObsolete(targetProp) ||
            (!targetProp.CanWrite &&
             !(newParam.Value is ParameterListParamModel) &&
             !(newParam.Value is ObjectModel)))
        {
            return;
        }

        // For custom-init properties, the current value is captured before the model's value is
        // applied, so it can be restored at the end of this method.
        object? prevValue = null;
        if (WorkflowUtils.HasAutopilotCustomInit(target.GetType(), targetProp))
        {
            prevValue = targetProp.GetValue(target);
        }

        // A forced value replaces whatever the model supplies and ends the method, so the
        // custom-init handling below is skipped. Its Value is read by reflection. If that value
        // cannot be assigned directly but is stringifiable, its text is converted to an argument
        // first and, failing that, to the property type.
        if (WorkflowUtils.HasAutopilotForceValue(targetProp))
        {
            var attr = WorkflowUtils.GetAutopilotForceValueAttribute(targetProp);
            object value = attr.GetType().GetProperty("Value")!.GetValue(attr)!;

            var valueType = value.GetType();
            if (!valueType.IsAssignableTo(targetProp.PropertyType) && valueType.IsStringifiable())
            {
                object? arg = ConvertStringToArg(value.ToString() ?? string.Empty, targetProp.PropertyType);
                arg ??= DeserializerUtils.ConvertStringToType(value.ToString() ?? string.Empty, targetProp.PropertyType);
                value = arg;
            }

            targetProp.SetValue(target, value);
            return;
        }

        // Dispatch order matters. A list model reaches the enumerable branch only when it is not a
        // list of activities and the property is enumerable; otherwise it falls through to the
        // object check and then to the unsupported-type error.
        if (newParam.Value is ExpressionModel exprModel)
        {
            await SetPropertyFromExpressionAsync(exprModel, target, propName, targetProp.PropertyType);
        }
        else if (newParam.Value is StringLiteralModel stringLiteralParam)
        {
            SetPropertyFromStringLiteral(target, targetProp, stringLiteralParam.Value ?? string.Empty);
        }
        else if (newParam.Value is ActivityModel || DeserializerUtils.IsListOfActivities(newParam.Value))
        {
            await TrySetNewActivityFromModelAsync(newParam.Value, target, propName);
        }
        else if (newParam.Value is ParameterListParamModel paramListValue && IsNonActivityEnumerable(targetProp))
        {
            await SetEnumerablePropertyFromParamListAsync(target, targetProp, paramListValue.Values);
        }
        else if (newParam.Value is ObjectModel objectModel)
        {
            await SetPropertyFromObjectModelAsync(target, targetProp, propName, objectModel);
        }
        else
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to set {propName} on {target?.GetType().FullName}." +
                $" The {targetProp.PropertyType} type is not supported.",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
            return;
        }

        // Both conditions re-test custom init. The value just assigned is moved into the
        // CustomInit attached dictionary, and the property is set back to the value it had before;
        // for example, default X with model value Y leaves X on the property and Y under the
        // property's name in CustomInit. A null result is not moved.
        if (prevValue != null || WorkflowUtils.HasAutopilotCustomInit(target.GetType(), targetProp))
        {
            var propValue = targetProp.GetValue(target);
            if (propValue != null)
            {
                SetCustomInit(target, propName, propValue);
                targetProp.SetValue(target, prevValue);
            }
        }
    }

    private void SetCustomInit(object targetInstance, string propName, object value)
    {
        // The search covers the target's own assembly plus every assembly it references, because
        // the attached-property holder type can live in either.
        List<string> targetAssemblyReferences = [
            targetInstance.GetType()?.Assembly.FullName ?? string.Empty];
        targetAssemblyReferences.AddRange(targetInstance
            .GetType()
            .Assembly.GetReferencedAssemblies().Select(asm => asm.FullName));

        if (!_typeNameResolver.TryFindType(
                "AutopilotCustomInit",
                ["UiPath.Shared.Activities.AttachedProperties"], targetAssemblyReferences,
                out Type type))
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to add {propName} to the CustomInit dictionary. " +
                "The custom init property identifier is missing!",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors
            );
            return;
        }

        // AutopilotCustomInitProperty is read as a static field, so the argument passed to
        // GetValue is not used. A missing field makes the null-forgiving access throw.
        var attachableProperty =
            (AttachableMemberIdentifier)type.GetField("AutopilotCustomInitProperty")!.GetValue(type)!;

        // Entries accumulate in one dictionary per target. Through the IDictionary Add contract, a
        // second value for the same property name throws ArgumentException, which
        // SetPropertiesBagAsync records or rethrows.
        if (AttachablePropertyServices.TryGetProperty(targetInstance, attachableProperty,
                out IDictionary<string, object> dict))
        {
            dict.Add(propName, value);
        }
        else
        {
            AttachablePropertyServices.SetProperty(targetInstance, attachableProperty, new Dictionary<string, object>
            {
                { propName, value }
            });
        }
    }

    /// <summary>
    /// Returns true for any IEnumerable type, string included. For other types it returns true only
    /// for a supported argument type whose first generic argument is enumerable, such as
    /// InArgument&lt;List&lt;string&gt;&gt;. Activity lists never reach here because they are
    /// routed earlier.
    /// </summary>
    private static bool IsNonActivityEnumerable(PropertyInfo targetProp)
    {
        Type propertyType = targetProp.PropertyType;
        if (!typeof(IEnumerable).IsAssignableFrom(propertyType))
        {
            return propertyType.IsSupportedArgumentType() && (propertyType
                    .GetGenericArguments()
                    .FirstOrDefault()
                    ?.IsAssignableTo(typeof(IEnumerable))
                ?? false);
        }

        return true;
    }

    /// <summary>
    /// Handled in this order: activity delegates go to the delegate configurator, string-keyed
    /// dictionaries are filled entry by entry, "__type" annotations pick a concrete type, and
    /// otherwise the declared type is instantiated and filled recursively.
    /// </summary>
    internal async Task SetPropertyFromObjectModelAsync(object target, PropertyInfo targetProp, string propertyName,
        ObjectModel model)
    {
        var targetType = targetProp.PropertyType;

        if (typeof(ActivityDelegate).IsAssignableFrom(targetType))
        {
            await _activityDelegateConfigurator.TrySetNewActivityDelegateFromModelAsync(model, target, propertyName,
                _context);
            return;
        }

        if (IsStringDictionary(targetType))
        {
            await SetDictionaryPropertyFromObjectModelAsync(target, targetProp, model);
            return;
        }

        object newObject;
        if (model.Properties.ContainsKey("__type"))
        {
            newObject = await CreateObjectFromTypeAnnotationAsync(model);
            // CreateObjectFromTypeAnnotationAsync returns null on resolution errors that are not
            // thrown, and that null is assigned to the property.
            targetProp.SetValue(target, newObject);
        }
        else if (targetType.IsInstantiable())
        {
            newObject = Activator.CreateInstance(targetType)!;
            await SetPropertiesBagAsync(model.Properties, newObject);
            targetProp.SetValue(target, newObject);
        }
        else
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to set {targetProp.Name} on" +
                $" {target.GetType().FullName} from ObjectModel. " +
                $"The property type is not supported for deserialization.",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
        }
    }

    /// <summary>
    /// True for a two-argument generic type with a stringifiable key that implements
    /// IDictionary&lt;K,V&gt; for its own arguments; for example, Dictionary&lt;string,int&gt;
    /// matches and List&lt;string&gt; does not.
    /// </summary>
    private static bool IsStringDictionary(Type targetType) =>
        targetType.IsGenericType
        && targetType.GetGenericArguments().Length == 2
        && targetType.GetGenericArguments()[0].IsStringifiable()
        && typeof(IDictionary<,>)
            .MakeGenericType(targetType.GetGenericArguments()[0], targetType.GetGenericArguments()[1])
            .IsAssignableFrom(targetType);

    /// <summary>
    /// Picks a dictionary in this order: the existing instance, cleared so the model replaces its
    /// contents; a new instance of the declared type; or Dictionary&lt;K,V&gt; with the same
    /// arguments when the declared type is an interface.
    /// </summary>
    internal async Task SetDictionaryPropertyFromObjectModelAsync(object target, PropertyInfo targetProperty,
        ObjectModel model)
    {
        var targetDict = (IDictionary)targetProperty.GetValue(target)!;
        var targetDictType = targetProperty.PropertyType;

        if (targetDict != null)
        {
            targetDict.Clear();
        }
        else if (targetDictType.IsInstantiable())
        {
            targetDict = (IDictionary)Activator.CreateInstance(targetProperty.PropertyType)!;
        }
        else
        {
            if (targetDictType.GetGenericArguments().Length == 2)
            {
                targetDict = (IDictionary)Activator.CreateInstance(
                    typeof(Dictionary<,>).MakeGenericType(
                        targetDictType.GetGenericArguments()[0],
                        targetDictType.GetGenericArguments()[1]))!;
            }
        }

        // GetUnderlyingEnumerableType reduces the value type to its element type and records
        // nesting flags. The flag at index 1 tells the converter whether inner lists must be
        // produced as arrays.
        IList<bool> targetValueTypeDims = new List<bool>();
        var genericKeyType = targetDictType.GetGenericArguments()[0];
        var targetValueType = DeserializerUtils
            .GetUnderlyingEnumerableType(targetDictType.GetGenericArguments()[1], ref targetValueTypeDims);


        foreach (var keyValuePair in model.Properties)
        {
            object keyValue = keyValuePair.Key;
            var targetKeyType = targetProperty
                .PropertyType
                .GetGenericArguments()[0];
            // Enum keys are parsed by name from the property name. An unknown name is reported and
            // its entry skipped.
            if (targetKeyType.IsEnum)
            {
                if (!Enum.TryParse(genericKeyType, (string)keyValue, out keyValue))
                {
                    WorkflowUtils.ThrowOrAddError(
                        $"Failed to parse the key value for {targetDict.GetType().FullName} from {keyValuePair.Key}.",
                        _deserializationOptions.AbortOnParameterError,
                        _context.Errors);
                    continue;
                }
            }

            // Each value is converted as a one-element sequence, and only the first result is
            // added, so a value that converts to nothing leaves its key out of the dictionary.
            var nullableSources = new List<ParameterModel?> { keyValuePair.Value };
            await foreach (var value in ConvertParamModelsToTypeAsync(nullableSources, targetValueType,
                               targetValueTypeDims.Count > 1 && targetValueTypeDims[1]))
            {
                targetDict.Add(keyValue, value);
                break;
            }
        }

        // The property is reassigned even when the existing dictionary was reused, so a new
        // instance created above is attached to the target.
        targetProperty.SetValue(target, targetDict);
    }

    /// <summary>
    /// Validates the target, unwraps an Argument&lt;T&gt; property to T, and finds the innermost
    /// element type. It then fills a cleared or new collection through its reflected Add method
    /// and, if the property is writable, assigns the collection or an argument that wraps it.
    /// </summary>
    internal async Task SetEnumerablePropertyFromParamListAsync(object target, PropertyInfo targetProperty,
        IEnumerable<ParameterModel> sourceModels)
    {
        if (!IsValidEnumerableType(target, targetProperty, sourceModels))
        {
            return;
        }

        var displayName = target.GetDisplayName();

        IList<bool> targetTypeDims = new List<bool>();
        var targetType = targetProperty.PropertyType;
        if (targetType.IsSupportedArgumentType())
        {
            targetType = targetType.GetGenericArguments()[0];
        }

        // Passed by ref so the helper can record the nesting flags read at the conversion call
        // below.
        var underlyingType = DeserializerUtils.GetUnderlyingEnumerableType(targetType, ref targetTypeDims);

        var collection = GetOrCreateCollection(target, targetProperty);
        var collectionType = collection!.GetType();
        var addMethod = collectionType.GetMethod("Add");

        if (addMethod == null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Unsupported collection type {targetType} for {displayName} activity. (readonly)",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
            return;
        }

        // Add is invoked by reflection, so any collection with a public Add method works,
        // including the HashSet or List chosen for interface types.
        await foreach (var collectionValue in ConvertParamModelsToTypeAsync(sourceModels, underlyingType,
                           targetTypeDims.Count > 1 && targetTypeDims[1]))
        {
            addMethod.Invoke(collection, [collectionValue]);
        }

        // Array properties are backed by a List<T> from GetOrCreateCollection and converted here;
        // for example, a string[] property is filled as List<string> and then set as string[].
        if (targetType.IsArray)
        {
            var toArrayMethod = collectionType.GetMethod("ToArray");
            if (toArrayMethod != null)
            {
                collection = toArrayMethod.Invoke(collection, null);
            }
            else
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Failed to set the target array property of type: {targetProperty.PropertyType}.",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                return;
            }
        }

        // A read-only non-array property has already been filled in place through its existing
        // collection, so nothing is assigned.
        if (targetProperty.CanWrite)
        {
            if (targetProperty.PropertyType.IsSupportedArgumentType())
            {
                var newArg = WorkflowUtils.CreateArgumentFromObject(
                    targetProperty.PropertyType, collection,
                    null);
                if (newArg == null)
                {
                    WorkflowUtils.ThrowOrAddError(
                        $"Failed to create an enumerable argument from type {targetProperty.PropertyType}.",
                        _deserializationOptions.AbortOnParameterError,
                        _context.Errors);
                    return;
                }

                targetProperty.SetValue(target, newArg);
            }
            else
            {
                targetProperty.SetValue(target, collection);
            }
        }
    }

    private bool IsValidEnumerableType(object target, PropertyInfo targetProperty,
        IEnumerable<ParameterModel> sourceModels)
    {
        var displayName = target.GetDisplayName();

        // Dictionaries are rejected here because they are filled from object models by
        // SetDictionaryPropertyFromObjectModelAsync, not from lists.
        if (targetProperty.PropertyType is
            { IsGenericType: true, GenericTypeArguments.Length: 2 })
        {
            var kType = targetProperty.PropertyType.GetGenericArguments()[0];
            var vType = targetProperty.PropertyType.GetGenericArguments()[1];
            if (typeof(IDictionary<,>)
                .MakeGenericType(kType, vType)
                .IsAssignableFrom(targetProperty.PropertyType))
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Unsupported collection type: {targetProperty.PropertyType} for {displayName} activity. (unexpected dictionary)",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                return false;
            }
        }

        // Through covariance this matches nested collections of reference types such as
        // List<List<string>>, but not List<List<int>>. When it matches, every item must itself be
        // a list model, because each item becomes an inner collection.
        if (typeof(IEnumerable<IEnumerable<object>>).IsAssignableFrom(targetProperty.PropertyType))
        {
            if (sourceModels.Any(model => model is not ParameterListParamModel))
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Unsupported nested model type: {sourceModels.First(model => model is not ParameterListParamModel)?.GetType()} for {displayName} activity.",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// When every model is a list, each one becomes one inner collection. For example,
    /// [["a","b"],["c"]] converted to string yields List&lt;string&gt;{a,b} and then
    /// List&lt;string&gt;{c}, or string[] arrays when hasChildArray is set. Otherwise the models
    /// are converted flat, one value each.
    /// </summary>
    private async IAsyncEnumerable<object> ConvertParamModelsToTypeAsync(
        IEnumerable<ParameterModel?> models,
        Type targetType, bool hasChildArray)
    {
        if (models != null && models.Any() && models.All(model => model is ParameterListParamModel))
        {
            foreach (var model in models)
            {
                IList? result = null;
                var paramModels = ((ParameterListParamModel)model!).Values;

                await foreach (var value in ConvertParamModelsToTypeAsync(paramModels, targetType, hasChildArray))
                {
                    // The inner list's element type comes from the first value only. If that value
                    // is itself a non-string enumerable, the list holds that type; if it is null
                    // or scalar, it holds targetType.
                    result ??= (IList)Activator.CreateInstance(
                        typeof(List<>).MakeGenericType(
                            value is { } && value.GetType().IsEnumerableNonString()
                                ? value.GetType()
                                : targetType))!;
                    result.Add(value);
                }

                // An empty inner list leaves result null. With hasChildArray it becomes an empty
                // array; without it, null is yielded for that item.
                if (hasChildArray)
                {
                    result ??= (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(targetType))!;
                    yield return ((dynamic)result!).ToArray();
                    continue;
                }

                yield return result;
            }

            yield break;
        }

        await foreach (var item in ConvertModelToTypeAsync(models!, targetType))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Converts flat models. When all of them are value models they are converted as values;
    /// otherwise each item must be an ObjectModel, either for an instantiable element type or
    /// carrying a "__type" annotation for abstract or interface element types.
    /// </summary>
    private async IAsyncEnumerable<object> ConvertModelToTypeAsync(
        IEnumerable<ParameterModel> models,
        Type targetType)
    {
        if (models == null || !models.Any())
        {
            yield break;
        }

        if (models.All(model => model is IValueParameterModel))
        {
            await foreach (var valueModel in ConvertValueModelToTypeAsync(models.Cast<IValueParameterModel>(),
                               targetType))
            {
                yield return valueModel;
            }

            yield break;
        }

        // In a mixed list, value models fall through to the object checks. For example, [string
        // literal, object] with an instantiable type reports the literal and stops before the
        // object is reached.
        foreach (var genericParam in models)
        {
            if (genericParam == null)
            {
                yield return null;
                continue;
            }

            if (targetType.IsInstantiable())
            {
                if (genericParam is ObjectModel objModel)
                {
                    object obj;
                    if (objModel.Properties.ContainsKey("__type"))
                    {
                        obj = await CreateObjectFromTypeAnnotationAsync(objModel);
                    }
                    else
                    {
                        obj = Activator.CreateInstance(targetType)!;
                        await SetPropertiesBagAsync(objModel.Properties, obj);
                    }

                    yield return obj;
                    continue;
                }

                WorkflowUtils.ThrowOrAddError(
                    $"Cannot convert to a non-Activity object from:" +
                    $" {genericParam.GetType()}. Only ObjectModel is supported.",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                // The loop stops at the first unsupported item, so every later item is dropped and
                // not just the bad one.
                break;
            }

            if (genericParam is not ObjectModel annotatedModel || !annotatedModel.Properties.ContainsKey("__type"))
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Unsupported target type to convert the ParameterModel to: {targetType}.",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                break;
            }

            object value = await CreateObjectFromTypeAnnotationAsync((ObjectModel)genericParam);
            yield return value;
        }
    }

    private async IAsyncEnumerable<object> ConvertValueModelToTypeAsync(
        IEnumerable<IValueParameterModel> models,
        Type targetEnumerableType)
    {
        foreach (var valueParam in models)
        {
            // A stringifiable element type takes the model's raw text, whether it came from an
            // expression or a literal, without any variable replacement.
            if (targetEnumerableType.IsStringifiable())
            {
                yield return DeserializerUtils.ConvertStringToType(valueParam.Value, targetEnumerableType);
                continue;
            }

            if (valueParam is ExpressionModel expressionModel)
            {
                var value = await CreateObjectFromExpressionAsync(expressionModel, targetEnumerableType) ;
                // An expression that cannot be converted is reported and skipped, so the resulting
                // collection is shorter than the model list.
                if (value == null)
                {
                    WorkflowUtils.ThrowOrAddError(
                        $"Failed to convert {expressionModel.Value} to" +
                        $" {targetEnumerableType} as part of deserializing the params list.",
                        _deserializationOptions.AbortOnParameterError,
                        _context.Errors);
                    continue;
                }

                yield return value;
                continue;
            }

            // Value models that are neither expressions nor string literals yield nothing for
            // non-stringifiable types.
            if (valueParam is StringLiteralModel strLitModel)
            {
                // A string literal bound to an argument type is parsed as the argument's value
                // text; generic arguments also use the context and expression language.
                if (targetEnumerableType.IsAssignableTo(typeof(Argument)))
                {
                    // Example: container specified as '[{"Key": "Value"}]' , instead of [{"Key": "Value"}]
                    if (targetEnumerableType.IsGenericType)
                    {
                        yield return DeserializerUtils.GetGenericArgumentFromValue(targetEnumerableType,
                            strLitModel.Value ?? string.Empty, _context, _deserializationOptions.ExpressionLanguage);
                        continue;
                    }

                    yield return DeserializerUtils.GetArgumentFromValue(targetEnumerableType,
                        strLitModel.Value ?? string.Empty);
                    continue;
                }

                yield return DeserializerUtils.ConvertStringToType(valueParam.Value, targetEnumerableType);
            }
        }
    }

    /// <summary>
    /// Returns null when "__type" is missing or null. The annotation is cast to a
    /// StringLiteralModel and resolved against the context's namespace imports, and its errors
    /// follow AbortOnTypeError rather than AbortOnParameterError.
    /// </summary>
    private async ValueTask<object?> CreateObjectFromTypeAnnotationAsync(ObjectModel objectModel)
    {
        if (!objectModel.Properties.ContainsKey("__type")
            || objectModel.Properties["__type"] == null)
        {
            return null;
        }

        var typeName = ((StringLiteralModel)objectModel.Properties["__type"]).Value;
        if (!_typeNameResolver.TryFindType(typeName, _context.NamespaceImports, out Type customType))
        {
            WorkflowUtils.ThrowOrAddError(
                $"Could not resolve the annotated type: {typeName}.",
                _deserializationOptions.AbortOnTypeError,
                _context.Errors);
            return null;
        }

        if (!customType.IsInstantiable())
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to create the object, because the annotated type is not instantiable: {typeName}.",
                _deserializationOptions.AbortOnTypeError,
                _context.Errors);
            return null;
        }

        object objectFromAnnotation;
        // Converter types produce the object from the "source" entry through
        // ConvertFromInvariantString; other types are instantiated and filled from the same
        // property bag, where the "__type" key itself is skipped by the "__" prefix rule.
        if (customType.IsAssignableTo(typeof(TypeConverter)))
        {
            var converter = (TypeConverter)Activator.CreateInstance(customType);
            if (!converter.CanConvertFrom(typeof(string)))
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Failed to create an object, because the type converter {customType} does not support string as a source type.",
                    _deserializationOptions.AbortOnTypeError,
                    _context.Errors);
            }

            objectFromAnnotation = converter.ConvertFromInvariantString(objectModel.Properties["source"].ToString());
        }
        else
        {
            objectFromAnnotation = Activator.CreateInstance(customType);
            await SetPropertiesBagAsync(objectModel.Properties, objectFromAnnotation);
        }

        return objectFromAnnotation;
    }

    /// <summary>
    /// Returns the collection to fill. An existing non-array collection is cleared (when it has
    /// Clear) and reused. A null value or an array gets a new instance: the concrete type itself,
    /// or HashSet&lt;T&gt; for ISet&lt;T&gt;, or List&lt;T&gt; otherwise.
    /// </summary>
    private object? GetOrCreateCollection(object target, PropertyInfo targetProperty)
    {
        object? collection = targetProperty.GetValue(target);

        // Get the actual collection type, taking into account potential generic Argument<T>
        Type collectionType = targetProperty.PropertyType.IsSupportedArgumentType()
            ? targetProperty.PropertyType.GetGenericArguments()[0]
            : targetProperty.PropertyType;

        if (collection != null && !collectionType.IsArray)
        {
            var clearMethod = collectionType.GetMethod("Clear");
            if (clearMethod != null)
            {
                clearMethod.Invoke(collection, null);
            }
        }
        else if (collection == null || collectionType.IsArray)
        {
            // The element type comes from the first generic argument or the array element type,
            // and falls back to object for non-generic collections.
            Type genericArg = collectionType.IsGenericType
                ? collectionType.GetGenericArguments()[0]
                : collectionType.IsArray
                    ? collectionType.GetElementType()
                    : typeof(object);

            // Arrays always get a List<T> here, even though array types count as concrete, so
            // items can be added one by one and turned into an array later.
            if (collectionType.IsInstantiable() && !collectionType.IsArray)
            {
                collection = Activator.CreateInstance(collectionType);
            }
            else
            {
                var setType = typeof(ISet<>).MakeGenericType(genericArg);
                if (setType.IsAssignableFrom(collectionType))
                {
                    collection = Activator.CreateInstance(typeof(HashSet<>).MakeGenericType(genericArg));
                }
                else
                {
                    collection = Activator.CreateInstance(typeof(List<>).MakeGenericType(genericArg));
                }
            }
        }

        return collection;
    }

    /// <summary>
    /// IList&lt;Activity&gt; properties must already hold a collection, which the activity is
    /// appended to. Delegate properties on activity targets are handed to the delegate
    /// configurator, and everything else is assigned directly.
    /// </summary>
    private void SetPropertyFromNewActivity(object target, string targetPropertyName, Activity newActivity)
    {
        var targetProperty = TypeUtils.GetPropertyInfo(target, targetPropertyName);

        if (targetProperty == null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to set {targetPropertyName} on {target?.GetType().FullName}",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
            return;
        }

        if (typeof(IList<Activity>).IsAssignableFrom(targetProperty.PropertyType))
        {
            var collection = targetProperty.GetValue(target);
            if (collection == null)
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Failed to add {newActivity.GetType().FullName} activity to" +
                    $" {target.GetType().FullName}." +
                    $" Expected {targetProperty.Name} to be an already existing collection.",
                    _deserializationOptions.AbortOnParameterError,
                    _context.Errors);
                return;
            }

            ((IList<Activity>)collection).Add(newActivity);
            return;
        }

        // A delegate property on a target that is not an activity falls through to the plain
        // assignment below.
        if (typeof(ActivityDelegate).IsAssignableFrom(targetProperty.PropertyType))
        {
            if (target is Activity targetActivity)
            {
                _activityDelegateConfigurator.SetActivityDelegate(
                    targetProperty, targetActivity,
                    newActivity, _context);
                return;
            }
        }

        targetProperty.SetValue(target, newActivity);
    }

    /// <summary>
    /// The literal becomes an argument when the property is an argument type; otherwise it is
    /// converted to the property type. Only a failure of the assignment is reported, together with
    /// the original text.
    /// </summary>
    internal void SetPropertyFromStringLiteral(object target, PropertyInfo targetProperty, string propertyValue)
    {
        object? arg;
        var propertyType = targetProperty.PropertyType;

        arg = ConvertStringToArg(propertyValue, propertyType)
                ?? DeserializerUtils.ConvertStringToType(propertyValue, propertyType);

        try
        {
            targetProperty.SetValue(target, arg);
        }
        catch
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to set {targetProperty.Name}({targetProperty.PropertyType.FullName})" +
                $" on {target.GetType().FullName} from '{propertyValue}' model value.",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
        }
    }

    /// <summary>
    /// Returns null for non-argument types, which tells callers to fall back to plain string
    /// conversion. Generic supported argument types are built for their own type; any other
    /// Argument type is built as InArgument&lt;string&gt;.
    /// </summary>
    private object? ConvertStringToArg(string propertyValue, Type propertyType)
    {
        object? arg = null;
        if (propertyType.IsSupportedArgumentType() && propertyType.IsGenericType)
        {
            arg = DeserializerUtils.GetGenericArgumentFromValue(
                propertyType, propertyValue,
                _context,
                _deserializationOptions.ExpressionLanguage);
        }
        else if (propertyType.IsAssignableTo(typeof(Argument)))
        {
            arg = DeserializerUtils.GetGenericArgumentFromValue(
                typeof(InArgument<string>), propertyValue,
                _context,
                _deserializationOptions.ExpressionLanguage);
        }

        return arg;
    }

    internal async Task SetPropertyFromExpressionAsync(ExpressionModel model, object target,
        string targetPropertyName, Type targetType)
    {
        var prop = TypeUtils.GetPropertyInfo(target, targetPropertyName);

        // Stringifiable targets receive the model's raw text, before variable-reference
        // replacement or any C#-to-VB conversion.
        if (targetType.IsStringifiable())
        {
            prop.SetValue(target, model.Value);
            return;
        }

        var exprObject = await CreateObjectFromExpressionAsync(model, targetType);

        // With ClearInvalidExpressions, an argument whose expression was emptied by the validity
        // check leaves the property unchanged instead of storing an empty argument.
        if (_deserializationOptions.ClearInvalidExpressions)
        {
            // Ignore not active expression parameters
            if (exprObject is Argument { Expression: null })
            {
                return;
            }
        }

        if (exprObject == null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to create an object from {model.Value}({targetType})" +
                $" when deserializing the property {target.GetType().FullName}.{targetPropertyName}.",
                _deserializationOptions.AbortOnParameterError,
                _context.Errors);
            return;
        }

        prop.SetValue(target, exprObject);
    }

    /// <summary>
    /// Instantiates the expression type and writes the text to its first public property named
    /// Value or ExpressionText, converting it when that property is not a string. An empty text
    /// leaves the property at its default.
    /// </summary>
    private async Task<object?> CreateExpressionValueFromExpressionAsync(string? expressionStr, Type argumentType)
    {
        if (!argumentType.IsInstantiable())
        {
            WorkflowUtils.ThrowOrAddError($"Cannot create a bare expression from type: {argumentType}",
                _deserializationOptions.AbortOnParameterError, _context.Errors);
            return null;
        }

        var value = Activator.CreateInstance(argumentType)!;
        var valueProperty = value.GetType()
            .GetProperties().First(prop => (prop.Name == "Value" || prop.Name == "ExpressionText"));

        if (!string.IsNullOrEmpty(expressionStr))
        {
            if (valueProperty.PropertyType != typeof(string))
            {
                valueProperty.SetValue(value,
                    DeserializerUtils.ConvertStringToType(expressionStr, valueProperty.PropertyType));
            }
            else
            {
                valueProperty.SetValue(value, expressionStr);
            }
        }

        return value;
    }

    /// <summary>
    /// Steps run in order: variable references are replaced, a resolvable "__type" overrides the
    /// target type, variables are registered, the expression is validated, and VB conversion is
    /// applied; the expression object is built only after that.
    /// </summary>
    private async Task<object?> CreateObjectFromExpressionAsync(ExpressionModel model, Type targetType)
    {
        var expressionStr = model.Value.ReplaceVariableReferences(_context);

        if (model.__type is not null)
        {
            if (_typeNameResolver.TryFindType(model.__type, _context.NamespaceImports, out Type type))
            {
                targetType = type;
            }
        }
        
        // Variables are added to the innermost scope, the last entry of Variables, and only when
        // the name is not already known. This happens before the validity check below, so the
        // check sees a context that already declares them.
        if (_deserializationOptions.TryCreateProposedOutVars is not null)
        {
            foreach (var proposedOutVar in await _deserializationOptions.TryCreateProposedOutVars(expressionStr))
            {
                if (!_context.TryGetVariableType(proposedOutVar.Key, out _))
                {
                    _context.Variables.Last().Add(proposedOutVar.Key, proposedOutVar.Value);
                }
            }
        }

        var csProvider = new CSharpCodeProvider();

        // A bare identifier bound to an OutArgument that names no known variable creates that
        // variable. For example, "total" bound to OutArgument<int> declares total as int, and a
        // non-generic OutArgument declares it as string.
        if (_deserializationOptions.CreateMissingOutputVariables
            && targetType.IsAssignableTo(typeof(OutArgument))
            && csProvider.IsValidIdentifier(expressionStr)
            && !_context.TryGetVariableType(expressionStr, out _))
        {
            Type argValType = typeof(string);
            if (targetType.IsConstructedGenericType)
            {
                argValType = targetType.GetGenericArguments()[0];
            }

            _context.Variables.Last().Add(expressionStr, argValType);
        }

        // A failing return-type check empties the expression instead of raising an error, so later
        // steps see an empty string.
        if (_deserializationOptions.ClearInvalidExpressions)
        {
            try
            {
                await DeserializerUtils.GetExpressionReturnTypeAsync(expressionStr,
                    _context, true, _metadataProvider);
            }
            catch (Exception)
            {
                expressionStr = "";
            }
        }

        // C# text is rewritten to VB only when the target language is VB, conversion is enabled,
        // and text remains after the validity check.
        if (_deserializationOptions.ExpressionLanguage ==
            AutopilotExpressionLanguage.VisualBasic
            && _deserializationOptions.ConvertCSharpExpressions
            && !string.IsNullOrEmpty(expressionStr))
        {
            expressionStr = await DeserializerUtils
                .ConvertCSharpExpressionToVBAsync(
                    expressionStr, _codeConvertor,
                    _context,
                    _deserializationOptions.AbortOnParameterError);
        }

        if (!targetType.IsAssignableTo(typeof(Argument)))
        {
            var isExpressionContainer =
                targetType.GetInterfaces().Where(interfaceType => interfaceType.Name == "IExpressionContainer").Any();

            if (isExpressionContainer)
            {
                return await CreateExpressionValueFromExpressionAsync(expressionStr, targetType);
            }

            // Activity-with-result targets get a VisualBasicValue<T> or CSharpValue<T> that
            // matches the configured language, with T taken from the target type or object when it
            // is not generic.
            if (targetType.IsAssignableTo(typeof(ActivityWithResult)))
            {
                var genericArg = targetType.IsConstructedGenericType ? targetType.GetGenericArguments()[0] : typeof(object);
                
                var wrapperType = _deserializationOptions.ExpressionLanguage == AutopilotExpressionLanguage.VisualBasic ? 
                    typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(genericArg):
                    typeof(Microsoft.CSharp.Activities.CSharpValue<>).MakeGenericType(genericArg);
                return await CreateExpressionValueFromExpressionAsync(expressionStr, wrapperType);
            }

            // This fallback converts the model's original text, not the processed expression
            // string.
            return DeserializerUtils.ConvertStringToType(model.Value, targetType);
        }

        // Argument types are built from the processed expression in the configured language.
        return DeserializerUtils.ConvertExpressionToArgument(expressionStr,
            targetType, _context, _deserializationOptions.ExpressionLanguage);
    }
}
