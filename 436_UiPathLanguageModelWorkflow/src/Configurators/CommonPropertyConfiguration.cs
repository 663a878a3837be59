/*
 * Turns parsed workflow parameter models (expressions, string literals, object models, activity
 * models and nested parameter lists) into runtime values for activity properties: Argument
 * instances, expression objects such as VisualBasicValue or CSharpValue, plain converted values,
 * type-annotated objects and filled collections. An expression first has its variable references
 * replaced, and its target type is taken from its type annotation when that resolves. It may then
 * be blanked if invalid or converted from C# to VB, and finally becomes an argument or an
 * expression container. Lists go through ConvertParamModelsToTypeAsync, ConvertModelToTypeAsync
 * and the value or complex-model converters, which yield items one at a time.
 * SetEnumerablePropertyFromParamListAsync collects those items into a collection and writes it
 * back to the property. Problems are reported through context.ThrowOrAddError together with the
 * matching Abort option.
 */
using System.Activities;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using UiPath.CodeConverter;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Configurators;

/// <summary>
///     Contains common property configuration and helper methods used by activity configurator and basic value property
///     configurator.
/// </summary>
internal abstract class CommonPropertyConfiguration
{
    protected readonly ITypeNameResolver _typeNameResolver;
    protected readonly IExpressionConfigurator _expressionConfigurator;
    protected readonly ICodeConverterService _codeConverter;
    protected readonly DeserializationOptions _deserializationOptions;
    /// <summary>
    /// Looks up the Add, Clear and ToArray methods on collection objects, which are only known at
    /// run time.
    /// </summary>
    protected readonly CachedMemberRetriever _memberRetriever;
    /// <summary>
    /// Factory called at each point of use to reach the activity configurator, which fills property
    /// bags and builds nested activities.
    /// </summary>
    protected readonly Func<ICoreActivityConfigurator> _activityConfigurator;

    protected CommonPropertyConfiguration(
        ITypeNameResolver typeNameResolver,
        IExpressionConfigurator expressionConfigurator,
        ICodeConverterService codeConverter,
        DeserializationOptions deserializationOptions,
        Func<ICoreActivityConfigurator> activityConfigurator,
        CachedMemberRetriever memberRetriever)
    {
        _typeNameResolver = typeNameResolver;
        _expressionConfigurator = expressionConfigurator;
        _codeConverter = codeConverter;
        _deserializationOptions = deserializationOptions;
        _activityConfigurator = activityConfigurator;
        _memberRetriever = memberRetriever;
    }

    /// <summary>
    ///     Attempts to create an expression from the parsed expression model, as Argument/ActivityWithResult.
    /// </summary>
    /// <param name="sourceModel"> The source expression model. </param>
    /// <param name="originalTargetType">
    ///     The target type to create the expression for. If the source model has a type annotation, this type is the
    ///     original target type it is further resolved to.
    /// </param>
    protected async Task<object> CreateObjectFromExpressionAsync(
        ExpressionModel sourceModel,
        Type originalTargetType,
        WorkflowDeserializerContext context)
    {
        // Variable references are replaced before anything else, so validation, C# to VB
        // conversion and argument creation all see the rewritten text.
        var expressionStr = sourceModel.Value.ReplaceVariableReferences(context);
        var targetType = DetermineTargetType(sourceModel, originalTargetType, context);

        Type? argumentType = null;
        // For a constructed generic type that passes IsSupportedArgumentType, the first type
        // argument is passed to the validator as the expected result type; otherwise the validator
        // gets null.
        if (targetType.IsConstructedGenericType && targetType.IsSupportedArgumentType())
            argumentType = targetType.GetGenericArguments()[0];
        // With ClearInvalidExpressions on, an invalid expression is replaced by an empty string
        // rather than failing. The empty text then skips the conversion below and leaves the
        // container's value unset.
        if (_deserializationOptions.ClearInvalidExpressions &&
            !await _expressionConfigurator.IsExpressionValidAsync(expressionStr, context, argumentType))
            expressionStr = "";

        // Conversion runs only when the output language is VB and C# conversion is on; empty text
        // is never sent to the converter.
        if (_deserializationOptions is
            {
                ExpressionLanguage: AutopilotExpressionLanguage.VisualBasic,
                ConvertCSharpExpressions: true
            } &&
            !string.IsNullOrEmpty(expressionStr))
            expressionStr = await expressionStr.ConvertCSharpExpressionToVBAsync(_codeConverter, context,
                _deserializationOptions.AbortOnParameterError);

        // Targets that are not Argument subtypes (expression containers, ActivityWithResult types,
        // plain values) get an expression object or a converted value; Argument subtypes are built
        // by ConvertExpressionToArgument.
        if (!targetType.IsAssignableTo(typeof(Argument)))
            return await CreateExpressionContainerAsync(expressionStr, targetType, context);

        return DeserializerUtils.ConvertExpressionToArgument(expressionStr, targetType, context,
            _deserializationOptions.ExpressionLanguage);
    }

    /// <summary>
    /// Checks run in a fixed order: a type that already implements an interface named
    /// IExpressionContainer is instantiated directly. An ActivityWithResult target is replaced by
    /// the language's value type. Anything else is converted straight from the string. For example,
    /// Activity&lt;int&gt; with VB becomes VisualBasicValue&lt;int&gt;, and the expression text
    /// goes into that object.
    /// </summary>
    private async Task<object> CreateExpressionContainerAsync(string expression, Type targetType,
        WorkflowDeserializerContext context)
    {
        // The interface is matched by simple name only, so any interface with this name in any
        // namespace qualifies.
        if (targetType.GetInterfaces().Any(interfaceType => interfaceType.Name == "IExpressionContainer"))
            return await CreateBareExpressionContainerAsync(expression, targetType, context);
        if (targetType.IsAssignableTo(typeof(ActivityWithResult)))
        {
            // A non-generic ActivityWithResult falls back to object as the result type.
            var resultType = targetType.IsConstructedGenericType ? targetType.GetGenericArguments()[0] : typeof(object);
            var exprType = _deserializationOptions.ExpressionLanguage == AutopilotExpressionLanguage.VisualBasic
                ? typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(resultType)
                : typeof(Microsoft.CSharp.Activities.CSharpValue<>).MakeGenericType(resultType);
            return await CreateBareExpressionContainerAsync(expression, exprType, context);
        }

        return DeserializerUtils.ConvertStringToType(expression, targetType);
    }

    /// <summary>
    /// Registers variables that an expression would write to, in the innermost scope
    /// (Variables.Last()). ConvertValueModelToTypeAsync calls this before
    /// CreateObjectFromExpressionAsync for the same model.
    /// </summary>
    internal async Task ExtractOutputVarsToContextAsync(ExpressionModel sourceModel, Type originalTargetType,
        WorkflowDeserializerContext context)
    {
        var expressionStr = sourceModel.Value.ReplaceVariableReferences(context);
        var targetType = DetermineTargetType(sourceModel, originalTargetType, context);

        // Proposed variables are added only when no variable of that name can already be resolved,
        // so existing variables keep their types.
        if (_deserializationOptions.TryCreateProposedOutVars is not null)
        {
            var outVars = _deserializationOptions.TryCreateProposedOutVars(expressionStr);
            foreach (var outVar in await outVars)
                if (!context.TryGetVariableType(outVar.Key, out _))
                    context.Variables.Last().Add(outVar.Key, outVar.Value);
        }

        // A missing variable is created only for OutArgument targets whose whole expression is
        // already a valid bare variable name, that is, GetValidVariableName returns it unchanged.
        // A target of OutArgument<int> with the expression "total", which does not exist yet, adds
        // total as int.
        if (_deserializationOptions.CreateMissingOutputVariables &&
            targetType.IsAssignableTo(typeof(OutArgument)) &&
            expressionStr.GetValidVariableName(_deserializationOptions.ExpressionLanguage) == expressionStr &&
            !context.TryGetVariableType(expressionStr, out _))
        {
            // A non-generic OutArgument gives the new variable the type string.
            var variableType = typeof(string);
            if (targetType.IsConstructedGenericType) variableType = targetType.GetGenericArguments()[0];
            context.Variables.Last().Add(expressionStr, variableType);
        }
    }

    /// <summary>
    /// Non-Argument targets go to the container path. Generic argument types that pass
    /// IsSupportedArgumentType are built as they are. Any other Argument type falls back to an
    /// InArgument&lt;string&gt;.
    /// </summary>
    protected async Task<object> ConvertStringToArgAsync(string propertyValue, Type targetType,
        WorkflowDeserializerContext context)
    {
        if (!targetType.IsAssignableTo(typeof(Argument)))
            return await CreateExpressionContainerAsync(propertyValue, targetType, context);
        if (targetType.IsSupportedArgumentType() && targetType.IsGenericType)
            return DeserializerUtils.GetGenericArgumentFromValue(targetType,
                propertyValue, context, _deserializationOptions.ExpressionLanguage);
        return DeserializerUtils.GetGenericArgumentFromValue(
            typeof(InArgument<string>), propertyValue, context,
            _deserializationOptions.ExpressionLanguage);
    }

    /// <summary>
    ///     Transforms the source models into the target type asynchronously.
    ///     If the source is a parameter list model, the function creates a collection of the given target type, containing
    ///     values from the source model - handling nested arrays of yields them. This function should be used when handling
    ///     complex parameters lists, specifying arrays type settings.
    /// </summary>
    protected async IAsyncEnumerable<object?> ConvertParamModelsToTypeAsync(
        IEnumerable<ParameterModel> sourceModels, Type targetType,
        bool hasChildArray, WorkflowDeserializerContext context)
    {
        // Materialized once because the sequence is enumerated more than once below.
        var modelArray = sourceModels as ParameterModel[] ?? sourceModels.ToArray();
        // Only when every model is a ParameterListModel are the models treated as rows of nested
        // lists. An empty input or a mixed list is converted flat.
        if (!modelArray.Any() || !modelArray.All(model => model is ParameterListModel))
        {
            await foreach (var var in ConvertModelToTypeAsync(modelArray, targetType, context)) yield return var;
            yield break;
        }

        // Each list model yields exactly one collection, built from the recursive conversion of
        // its own values.
        foreach (var model in modelArray)
        {
            IList? array = null;
            var nestedParamListModels = ((ParameterListModel)model).Values;
            await foreach (var var in
                           ConvertParamModelsToTypeAsync(nestedParamListModels, targetType, hasChildArray, context))
            {
                // The list's element type is fixed by the first yielded item. If that item is a
                // non-string, non-dictionary enumerable (a nested row), its runtime type is used;
                // otherwise targetType is used. Inner rows that yield List<int> items give
                // List<List<int>>; rows that yield ints give List<int>.
                if (array == null)
                {
                    var targetElementListType = var != null && var.GetType().IsEnumerableNonStringNonDict()
                        ? var.GetType()
                        : targetType;
                    array = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(targetElementListType))!;
                }

                array.Add(var);
            }

            // When hasChildArray is set, the list is turned into an array through its dynamic
            // ToArray; otherwise the list itself is yielded.
            yield return hasChildArray ? ((dynamic)array!).ToArray() : array;
        }
    }

    /// <summary>
    ///     Converts an enumerable of source models to a target type.
    ///     If the target type is enumerable (and not an IDictionary), it will attempt to construct an array of the
    ///     underlying type.
    /// </summary>
    /// <returns> item type </returns>
    private async IAsyncEnumerable<object?> ConvertModelToTypeAsync(
        IEnumerable<ParameterModel> sourceModels, Type targetType, WorkflowDeserializerContext context)
    {
        // Handle all value argument models as a single argument model.
        var modelArray = sourceModels as ParameterModel[] ?? sourceModels.ToArray();
        // An empty input yields one null item rather than nothing. An empty nested list therefore
        // reaches ConvertParamModelsToTypeAsync as a single null element.
        if (modelArray.Length == 0)
        {
            yield return null;
            yield break;
        }

        // The value path is used only if every model is a value model. A single object or activity
        // model sends all models through ParseComplexSourceModel.
        if (modelArray.All(model => model is IValueParameterModel))
        {
            await foreach (var var in ConvertValueModelToTypeAsync(modelArray.Cast<IValueParameterModel>(), targetType,
                               context))
                yield return var;

            yield break;
        }

        foreach (var model in modelArray)
        {
            var result = await ParseComplexSourceModel(model, targetType, context);

            // Failures come back as Exception objects. The first one is reported and ends the
            // sequence, and items yielded before it stay with the caller.
            if (result is Exception e)
            {
                context.ThrowOrAddError(e.Message, _deserializationOptions.AbortOnParameterError);
                break;
            }

            yield return result;
        }
    }

    /// <summary>
    ///     Takes a complex source model and tries to instantiate it to a target type.
    /// </summary>
    /// <param name="model">The source model to parse.</param>
    /// <param name="targetType">The target type to instantiate or convert the source model to.</param>
    /// <param name="context">The serializer context.</param>
    private async Task<object?> ParseComplexSourceModel(ParameterModel? model, Type targetType,
        WorkflowDeserializerContext context)
    {
        if (model is null) return null;

        // Create from ObjectModel
        if (targetType.IsInstantiable() && !(targetType.IsAssignableTo(typeof(Activity)) && model is ActivityModel))
        {
            // Object models are the only input accepted for instantiable non-Activity targets; an
            // ActivityModel for an Activity target skips this block.
            if (model is ObjectModel objectModel)
            {
                // A __type annotation takes priority over the declared target type.
                if (objectModel.Properties.ContainsKey("__type"))
                    return await CreateObjectFromTypeAnnotationAsync(objectModel, context);

                // In most cases we will have __type annotations, but when the object is serialized as an IValueParameter,
                // we won't get the __type for built-in types (i.e. string, int, etc.)
                // We'll need to create a new object, with the properties bag object.
                var newObject = Activator.CreateInstance(targetType)!;
                // Needs a parameterless constructor on targetType; the configurator then copies
                // the properties bag onto the new object.
                await _activityConfigurator().SetPropertiesBagAsync(newObject, objectModel.Properties, context);
                return newObject;
            }

            // The exception is returned rather than thrown, so ConvertModelToTypeAsync decides how
            // to report it. An Activity target with a non-ActivityModel falls through to the
            // annotation check and the final error below.
            return new InvalidOperationException($"Cannot convert to a non-Activity object from:" +
                                                 $" {model.GetType()}. Only ObjectModel is supported.");
        }

        // Create an Activity from ActivityModel
        if (targetType.IsAssignableTo(typeof(Activity)))
            if (model is ActivityModel activityModel)
                return await _activityConfigurator().CreateActivityAsync(activityModel, context);


        // When the target type is an enumerable for example that are not eligible from direct target type instantiation
        if (model is ObjectModel { Properties: not null } objModel && objModel.Properties.ContainsKey("__type"))
            return await CreateObjectFromTypeAnnotationAsync(objModel, context);

        // Handle default cases, when the model is not converted by any rules specified earlier.
        return new InvalidOperationException($"Unsupported target type to convert the ParameterModel to: {targetType}.");
    }

    /// <summary>
    /// Each model is handled on its own. A stringifiable target converts the model's Value
    /// directly, whatever kind of model it is. Expressions go through output-variable extraction
    /// and then expression creation. String literals become arguments or converted values. Other
    /// value model kinds yield nothing.
    /// </summary>
    private async IAsyncEnumerable<object?> ConvertValueModelToTypeAsync(
        IEnumerable<IValueParameterModel> sourceModels, Type targetEnumerableType, WorkflowDeserializerContext context)
    {
        foreach (var model in sourceModels)
        {
            if (targetEnumerableType.IsStringifiable())
            {
                yield return DeserializerUtils.ConvertStringToType(model.Value, targetEnumerableType);
                continue;
            }

            if (model is ExpressionModel exprModel)
            {
                await ExtractOutputVarsToContextAsync(exprModel, targetEnumerableType, context);
                var value =
                    await CreateObjectFromExpressionAsync(exprModel, targetEnumerableType, context);
                // A null comes back, for example, when CreateBareExpressionContainerAsync rejects
                // a type that is not instantiable. The item is reported and skipped, not yielded.
                if (value == null)
                {
                    context.ThrowOrAddError($"Failed to convert {exprModel.Value} to" +
                                            $" {targetEnumerableType} as part of deserializing the params list.",
                        _deserializationOptions.AbortOnParameterError);
                    continue;
                }

                yield return value;
            }
            else if (model is StringLiteralModel strLit)
            {
                if (targetEnumerableType.IsAssignableTo(typeof(Argument)))
                {
                    // A null literal becomes an empty string when building arguments.
                    if (targetEnumerableType.IsGenericType)
                        yield return DeserializerUtils.GetGenericArgumentFromValue(targetEnumerableType,
                            strLit.Value ?? "", context, _deserializationOptions.ExpressionLanguage);
                    else
                        yield return DeserializerUtils.GetArgumentFromValue(targetEnumerableType,
                            strLit.Value ?? "");
                }
                else
                {
                    // Non-argument targets convert the model's Value as is.
                    yield return DeserializerUtils.ConvertStringToType(model.Value!, targetEnumerableType);
                }
            }
        }
    }

    /// <summary>
    /// Builds an object from its __type annotation. A missing or null annotation, or a type that
    /// does not resolve or cannot be instantiated, gives null. TypeConverter types convert the
    /// "source" entry from an invariant string. Other types are created with a parameterless
    /// constructor and filled from the whole properties bag, __type entry included.
    /// </summary>
    protected async Task<object> CreateObjectFromTypeAnnotationAsync(ObjectModel objectModel,
        WorkflowDeserializerContext context)
    {
        if (!objectModel.Properties.TryGetValue("__type", out var value) || value == null)
            return null;
        if (!GetInstantiatedTypeFromStr(value, context, out var type))
            return null;

        object objectFromAnnotation;
        if (type.IsAssignableTo(typeof(TypeConverter)))
        {
            var typeConverter = (TypeConverter)Activator.CreateInstance(type)!;
            // The check is reported under AbortOnTypeError.
            if (!typeConverter.CanConvertFrom(typeof(string)))
                context.ThrowOrAddError(
                    $"Failed to create an object, because the type converter {type} does not support string as a source type.",
                    _deserializationOptions.AbortOnTypeError);

            // Reads the "source" entry through its ToString; the entry must exist or the indexer
            // throws KeyNotFoundException.
            objectFromAnnotation = typeConverter.ConvertFromInvariantString(objectModel.Properties["source"].ToString());
        }
        else
        {
            objectFromAnnotation = Activator.CreateInstance(type)!;
            await _activityConfigurator().SetPropertiesBagAsync(objectFromAnnotation, objectModel.Properties, context);
        }

        return objectFromAnnotation;
    }

    /// <summary>
    /// Resolves an annotated type name against the context's namespace imports and requires it to
    /// be instantiable. Both failures are reported under AbortOnTypeError and return false. The
    /// cast requires the annotation to be a StringLiteralModel; any other model type throws
    /// InvalidCastException.
    /// </summary>
    protected bool GetInstantiatedTypeFromStr(ParameterModel value, WorkflowDeserializerContext context,
        [NotNullWhen(true)] out Type annotatedType)
    {
        var typeName = ((StringLiteralModel)value).Value!;
        if (!_typeNameResolver.TryFindType(typeName, context.AvailableNamespaceImports, out annotatedType))
        {
            context.ThrowOrAddError($"Could not resolve the annotated type: {typeName}.",
                _deserializationOptions.AbortOnTypeError);
            return false;
        }

        if (!annotatedType.IsInstantiable())
        {
            context.ThrowOrAddError($"Failed to create the object, because the annotated type is not instantiable: {typeName}.",
                _deserializationOptions.AbortOnTypeError);
            return false;
        }

        return true;
    }

    protected async Task SetEnumerablePropertyFromParamListAsync(object target,
        PropertyInfo targetProperty,
        IEnumerable<ParameterModel> sourceModels, WorkflowDeserializerContext context)
    {
        // Steps run in order: validate the models, pick the collection type, get an empty
        // collection, add the converted items, turn arrays into arrays, then assign the result.
        // Any failed step stops before the property is written.
        if (!IsValidEnumerableType(target, targetProperty, sourceModels, context))
            return;

        var collectionType = GetCollectionType(target, targetProperty, context);
        if (collectionType == null)
            return;

        var collection = GetOrCreateCollection(target, targetProperty);
        // A collection without an Add method cannot be filled, so it is reported as read-only.
        var addMethod = _memberRetriever.GetCachedMethod(collection, "Add");


        if (addMethod == null)
        {
            context.ThrowOrAddError(
                $"Unsupported collection type {collectionType} on {target.GetDisplayName()}. (readonly)",
                _deserializationOptions.AbortOnParameterError);
            return;
        }

        IList<bool> isEnumerable = new List<bool>();
        // GetUnderlyingEnumerableType fills isEnumerable with flags. The second flag, when
        // present, is passed as hasChildArray so that nested rows come back as arrays.
        var underlyingType = collectionType.GetUnderlyingEnumerableType(ref isEnumerable);

        // Items are added one at a time as the async conversion yields them; a null item from an
        // empty list is added as well.
        await foreach (var item in ConvertParamModelsToTypeAsync(sourceModels, underlyingType,
                           isEnumerable.Count > 1 && isEnumerable[1],
                           context))
            addMethod.Invoke(collection, [item]);

        // Array properties were built as a List by GetOrCreateCollection, so the list is converted
        // with its ToArray here.
        if (collectionType.IsArray)
        {
            var toArrayMethod = _memberRetriever.GetCachedMethod(collection, "ToArray");
            if (toArrayMethod != null)
            {
                collection = toArrayMethod!.Invoke(collection, null);
            }
            else
            {
                context.ThrowOrAddError(
                    $"Missing ToArray method for the target type {targetProperty.PropertyType}.",
                    _deserializationOptions.AbortOnParameterError);
                return;
            }
        }

        // A read-only property is not assigned; its existing collection was cleared and refilled
        // in place.
        if (!targetProperty.CanWrite)
            return;

        // Argument-typed properties get the collection wrapped in an argument of the property's
        // type; a null result is reported and nothing is set.
        if (targetProperty.PropertyType.IsSupportedArgumentType())
        {
            var argument =
                WorkflowUtils.CreateArgumentFromObject(targetProperty.PropertyType, collection, null);
            if (argument is null)
            {
                context.ThrowOrAddError(
                    $"Failed to create an argument of enumerables when configuring {targetProperty.Name}" +
                    $" on {target.GetDisplayName()}.",
                    _deserializationOptions.AbortOnParameterError);
                return;
            }

            targetProperty.SetValue(target, argument);
        }
        else
        {
            targetProperty.SetValue(target, collection);
        }
    }

    /// <summary>
    /// Returns the type the items are collected into. A read-only property with no current value
    /// cannot be filled and is reported. For a property type that passes IsSupportedArgumentType,
    /// its first type argument is used, so an argument around List&lt;string&gt; yields
    /// List&lt;string&gt;.
    /// </summary>
    private Type? GetCollectionType(object target, PropertyInfo targetProperty, WorkflowDeserializerContext context)
    {
        var collectionType = targetProperty.PropertyType;
        if (!targetProperty.CanWrite && targetProperty.GetValue(target) is null)
        {
            context.ThrowOrAddError(
                $"The target enumerable type cannot be configured (the property is readonly and" +
                $" null): {collectionType.GetClosedGenericTypeName()}",
                _deserializationOptions.AbortOnParameterError);
            return null;
        }

        if (targetProperty.PropertyType.IsSupportedArgumentType())
            collectionType = collectionType.GetGenericArguments()[0];

        return collectionType;
    }

    /// <summary>
    /// Rejects generic dictionary property types, meaning any two-argument generic assignable to
    /// IDictionary&lt;K,V&gt;. It also requires every model to be a ParameterListModel when the
    /// property is a nested enumerable.
    /// </summary>
    private bool IsValidEnumerableType(object target, PropertyInfo targetProperty,
        IEnumerable<ParameterModel> sourceModels, WorkflowDeserializerContext context)
    {
        var displayName = target.GetDisplayName();
        //Unsupported for now
        if (targetProperty.PropertyType is { IsGenericType: true, GenericTypeArguments.Length: 2 })
        {
            var key = targetProperty.PropertyType.GetGenericArguments()[0];
            var value = targetProperty.PropertyType.GetGenericArguments()[1];
            if (typeof(IDictionary<,>).MakeGenericType(key, value).IsAssignableFrom(targetProperty.PropertyType))
            {
                context.ThrowOrAddError(
                    $"Unsupported collection type: {targetProperty.PropertyType} for {displayName}. (unexpected" +
                    " dictionary)",
                    _deserializationOptions.AbortOnParameterError);
                return false;
            }
        }

        var models = sourceModels as ParameterModel[] ?? sourceModels.ToArray();
        // Because of covariance, List<string[]> matches IEnumerable<IEnumerable<object>>, but
        // List<int[]> and List<string> do not (value types do not vary, and string is
        // IEnumerable<char>).
        if (typeof(IEnumerable<IEnumerable<object>>).IsAssignableFrom(targetProperty.PropertyType))
            if (models.Any(model => model is not ParameterListModel))
            {
                context.ThrowOrAddError(
                    $"Unsupported nested model type: {models.First(model => model is not ParameterListModel)?.GetType()} for {displayName} activity.",
                    _deserializationOptions.AbortOnParameterError);
                return false;
            }

        return true;
    }

    /// <summary>
    /// Returns an empty collection to fill. An existing non-array collection is reused and cleared
    /// through its Clear method, if it has one. A null value or an array type gets a new collection
    /// instead.
    /// </summary>
    private object GetOrCreateCollection(object target, PropertyInfo targetProperty)
    {
        var collection = targetProperty.GetValue(target);
        var type = targetProperty.PropertyType.IsSupportedArgumentType()
            ? targetProperty.PropertyType.GetGenericArguments()[0]
            : targetProperty.PropertyType;

        if (collection != null && !type.IsArray)
        {
            var method = _memberRetriever.GetCachedMethod(collection, "Clear");
            method?.Invoke(collection, null);
        }
        else if (collection == null || type.IsArray)
        {
            // Element type: the first generic argument, the array element type, or object. For
            // example, int[] gives int.
            var resultType = type.IsGenericType ? type.GetGenericArguments()[0] :
                type.IsArray ? type.GetElementType()! : typeof(object);
            // An instantiable non-array type is created directly. An ISet<T> interface gets a
            // HashSet<T>. Anything else, arrays and IList<T> included, gets a List<T>.
            if (type.IsInstantiable() && !type.IsArray)
            {
                collection = Activator.CreateInstance(type)!;
            }
            else if (typeof(ISet<>).MakeGenericType(resultType).IsAssignableFrom(type))
            {
                collection = Activator.CreateInstance(typeof(HashSet<>).MakeGenericType(resultType))!;
            }
            else
            {
                collection = Activator.CreateInstance(typeof(List<>).MakeGenericType(resultType))!;
            }
        }

        return collection;
    }

    /// <summary>
    /// The __type annotation is used only if it resolves against the current imports; otherwise the
    /// original target type is returned with no error.
    /// </summary>
    private Type DetermineTargetType(ExpressionModel sourceModel, Type originalTargetType,
        WorkflowDeserializerContext context)
    {
        return sourceModel.__type != null
               && _typeNameResolver.TryFindType(sourceModel.__type, context.AvailableNamespaceImports,
                   out var annotatedType)
            ? annotatedType
            : originalTargetType;
    }

    /// <summary>
    ///     Creates an Expression(i.e. this helper is used for primitive types, like int, float, DateTime, MailAddress, etc.)
    /// </summary>
    /// <param name="expressionStr">The expression to be set to the object's (internal) value</param>
    /// <param name="argumentType">The type of the expression</param>
    private async Task<object> CreateBareExpressionContainerAsync(string expressionStr,
        Type argumentType, WorkflowDeserializerContext context)
    {
        // A non-instantiable type is reported and null is returned.
        // CreateObjectFromExpressionAsync then returns that null to its caller.
        if (!argumentType.IsInstantiable())
        {
            context.ThrowOrAddError($"Cannot create a bare expression from type: {argumentType}",
                _deserializationOptions.AbortOnParameterError);
            return null;
        }

        var expressionObj = Activator.CreateInstance(argumentType)!;
        // Takes the first public property named Value or ExpressionText; a type with neither makes
        // First throw InvalidOperationException.
        var prop = expressionObj.GetType().GetProperties().First(prop =>
            prop.Name == "Value" || prop.Name == "ExpressionText");
        // Empty text leaves the property at its default value, which is what a cleared invalid
        // expression produces.
        if (!string.IsNullOrEmpty(expressionStr))
        {
            // A non-string Value property, such as an int, gets the text converted to its type.
            if (prop.PropertyType != typeof(string))
                prop.SetValue(expressionObj,
                    DeserializerUtils.ConvertStringToType(expressionStr, prop.PropertyType));
            else
                prop.SetValue(expressionObj, expressionStr);
        }

        return expressionObj;
    }
}
