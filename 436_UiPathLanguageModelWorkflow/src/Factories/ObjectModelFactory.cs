/*
 * Builds YAML object models for values that are not expressions, stringifiable scalars, activities
 * or plain enumerables. It handles activity delegates, string-keyed dictionaries, instantiable
 * objects, types with a type converter and serializable value types. CreateYamlModelAsync tests
 * these categories in a fixed order and throws when none matches, so callers are expected to check
 * Accepts first. Nested values go back through the activity and property serializers, which are
 * fetched through their factory delegates at each use. While a delegate's handler is serialized,
 * the delegate's arguments are pushed onto the context's scoped-variable stack, and they are
 * popped once the handler is done.
 */
using System.Activities;
using System.ComponentModel;
using System.Reflection;
using System.Activities.Statements;
using System.Collections.Concurrent;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Factories;

internal class ObjectModelFactory : CommonYamlModelCreation, IObjectModelFactory
{
    private readonly ITypeNameResolver _typeNameResolver;
    /// <summary>
    /// Used to look up the Keys and Item properties of dictionary values by name.
    /// </summary>
    private readonly CachedMemberRetriever _memberRetriever = new();

    /// <summary>
    /// [DI CTOR] Creates a new instance using a deserialized model.
    /// </summary>
    public ObjectModelFactory(
        SerializationOptions options,
        ICodeConverterService codeConverter,
        ITypeNameResolver typeNameResolver,
        Func<IActivitySerializer> activitySerializer,
        Func<IPropertySerializer> propertySerializer)
        : base(options, codeConverter, activitySerializer, propertySerializer)
    {
        _typeNameResolver = typeNameResolver;
    }

    /// <inheritdoc/>
    public bool Accepts(object value)
    {
        // A null value gives a null type and so false. The value must also pass the exclusion
        // test, which keeps this factory apart from the categories that the value and param-list
        // factories accept.
        var type = value?.GetType();
        return
            type != null &&
            IsNonExpressionNonEnumerable(value) &&
            (type.IsAssignableTo(typeof(ActivityDelegate)) ||
                IsSerializableDictionary(type) ||
                type.IsInstantiable() ||
                type.HasTypeConverter(out _) ||
                type.IsSerializableValueType());
    }

    private static bool IsNonExpressionNonEnumerable(object value)
    {
        // The value must be non-null here; Accepts checks for null before calling.
        var type = value!.GetType();
        return !type.IsStringifiable() &&
            !type.IsOrWrapsExpression() &&
            !value.IsWorkflowActivityEnumerable() &&
            !type.IsAssignableTo(typeof(Sequence)) &&
            !type.IsWorkflowActivity() &&
            !type.IsEnumerableNonStringNonDict();
    }

    /// <summary>
    /// Only dictionaries whose first generic argument, the key type, is stringifiable qualify,
    /// because each key becomes a property name through ToString.
    /// </summary>
    private static bool IsSerializableDictionary(Type propType) =>
        propType.IsAssignableToDictionary() &&
        propType.GetGenericArguments()[0].IsStringifiable();

    /// <inheritdoc/>
    public async Task<ParameterModel?> CreateYamlModelAsync(object value, Type declaredType, LMYamlSerializerContext context)
    {
        ParameterModel? yamlModel = null;
        var valueType = value.GetType();

        // The branches are tried in this order, so a type that fits several categories, such as an
        // instantiable dictionary, takes the first one that matches.
        if (valueType.IsAssignableTo(typeof(ActivityDelegate)))
        {
            yamlModel = await ProcessActivityDelegateBodyAsync(value, context);
        }
        else if (IsSerializableDictionary(valueType))
        {
            var objectModel = await ConvertDictionaryToObjectModelAsync(value, context);
            // An empty dictionary model is dropped when SkipNull is set, and the method then
            // returns null.
            if (objectModel.Properties.Count > 0 || !_options.SkipNull)
                yamlModel = objectModel;
        }
        else if (valueType.IsInstantiable())
        {
            // Annotation depends on RequiresTypeAnnotation for the declared and runtime types. The
            // call returns null when no property was serialized.
            yamlModel = await ConvertNestedObjectToObjectModel(value, context, RequiresTypeAnnotation(declaredType, valueType));
        }
        else if (valueType.HasTypeConverter(out var converter))
        {
            // If ThrowOrAddError returns instead of throwing, execution continues and the model is
            // still built from the converter's string output.
            if (!converter.CanConvertFrom(typeof(string)) || !converter.CanConvertTo(typeof(string)))
            {
                context.ThrowOrAddError(
                    $"Unsupported type converter: {converter}. The only supported source type is string.",
                    _options.AbortOnUnsupportedTypes);
            }
            // The model holds the converter's invariant string under "source", plus a type
            // annotation that names the converter type rather than the value type.
            var objectModel = new ObjectModel();
            objectModel.Properties.Add(
                key: "source",
                value: new StringLiteralModel { Value = converter.ConvertToInvariantString(value) });
            AddTypeAnnotation(converter.GetType(), objectModel.Properties);
            yamlModel = objectModel;
        }
        else if (valueType.IsSerializableValueType())
        {
            // This can return null after reporting an error when the converter cannot be resolved
            // or cannot convert to and from string.
            yamlModel = ConvertSerializableToObjectModel(value, context);
        }
        else
        {
            throw new InvalidOperationException($"Failed to instantiate an ObjectModel from the given input: {value}");
        }

        return yamlModel;
    }

    private async Task<ObjectModel> ProcessActivityDelegateBodyAsync(object body, LMYamlSerializerContext context)
    {
        // paramCount is the number of input arguments. numberOfMaterialArgs is 1 only when a
        // Result argument exists. For example, ActivityFunc<string, int> gives paramCount 1 with a
        // result, and ActivityAction<string> gives paramCount 1 without one.
        var paramCount = -1;
        var numberOfMaterialArgs = 0;
        var runtimeType = body.GetType();

        // A result-returning delegate is recognised by its generic definition name starting with
        // ActivityFunc. Its last generic argument is the result type, which is why it is excluded
        // from the input count.
        var hasResult = runtimeType.IsConstructedGenericType &&
            runtimeType.GetGenericTypeDefinition().Name.StartsWith("ActivityFunc");
        if (hasResult)
        {
            paramCount = runtimeType.GetGenericArguments().Length - 1;
            numberOfMaterialArgs = 1;
        }
        else
        {
            // A non-generic delegate has no inputs, and the argument block below is skipped
            // entirely.
            paramCount = runtimeType.IsConstructedGenericType ? runtimeType.GetGenericArguments().Length : 0;
        }

        var delegateBody = new ObjectModel();
        var argsAsVariables = new ConcurrentDictionary<string, Type>();
        if (runtimeType.IsConstructedGenericType)
        {
            var delegateArgs = new List<ObjectModel>();
            // A single-input action uses the unnumbered Argument property.
            if (paramCount == 1 && numberOfMaterialArgs == 0)
            {
                TryAddDelegateArgument(nameof(DelegateInArgument<int>.Argument), body, runtimeType, ref delegateArgs, argsAsVariables);
            }
            else
            {
                var @params = runtimeType.GetGenericArguments();
                // ActivityFunc<T, TResult> also uses the unnumbered Argument property, followed by
                // Result.
                if (hasResult && @params.Length == 2)
                {
                    TryAddDelegateArgument(nameof(DelegateInArgument<int>.Argument), body, runtimeType, ref delegateArgs, argsAsVariables);
                    TryAddDelegateArgument(nameof(DelegateOutArgument<int>.Result), body, runtimeType, ref delegateArgs, argsAsVariables);
                }
                else
                {
                    // All other cases number their inputs from Argument1. For ActivityFunc<A, B,
                    // C>, params has length 3, so the loop reads Argument1 and Argument2 and then
                    // Result. For ActivityFunc<TResult>, the loop runs zero times and only Result
                    // is read.
                    for (int i = 0, paramsCount = hasResult ? @params.Length - 1 : @params.Length; i < paramsCount; i++)
                    {
                        TryAddDelegateArgument($"{nameof(DelegateInArgument<int>.Argument)}{i + 1}", body, runtimeType, ref delegateArgs, argsAsVariables);
                    }

                    if (hasResult)
                    {
                        TryAddDelegateArgument(nameof(DelegateOutArgument<int>.Result), body, runtimeType, ref delegateArgs, argsAsVariables);
                    }
                }
            }
            // The variables entry is added for every generic delegate, even when no argument was
            // set.
            delegateBody.Properties.TryAdd(
                key: "variables",
                value: new ParameterListModel { Values = delegateArgs });
            // The push happens only when at least one argument was collected. The pop near the end
            // uses the same test, so the stack stays balanced.
            if (!argsAsVariables.IsEmpty)
                context.ScopedVariables.Push(argsAsVariables);
        }

        // Handler is read by reflection from the runtime type. A null handler leaves
        // hasSequenceHandler null as well.
        var handler = runtimeType.GetProperty("Handler").GetValue(body);
        bool? hasSequenceHandler = handler?.GetType().IsAssignableTo(typeof(Sequence));
        if (handler == null)
        {
            // A missing handler is written as an empty list.
            delegateBody.Properties.TryAdd("Handler", new ParameterListModel());
        }
        else if (hasSequenceHandler == true && !_options.SimulateModelOutput)
        {
            // This branch applies only when output is not being simulated. A Sequence handler is
            // written as its list of children.
            var sequenceHandler = (Sequence)handler;
            var bodyActivities = sequenceHandler.Activities;

            // HasCurrentActivity may supply a transformed body that replaces the children.
            // Otherwise the children are serialized together, and Task.WhenAll keeps the results
            // in the same order as the activities.
            var (currentActivityFound, transformedDelegateBody) = await HasCurrentActivity(sequenceHandler, context);
            if (currentActivityFound)
            {
                delegateBody.Properties.TryAdd("Handler", transformedDelegateBody);
            }
            else if (bodyActivities.Count > 0)
            {
                // An empty Sequence with no current activity adds no Handler key at all.
                delegateBody.Properties.TryAdd(
                    "Handler",
                    new ParameterListModel
                    {
                        Values = await Task.WhenAll(bodyActivities.Select(async a =>
                            await _activitySerializer().SerializeActivityAsync(a, context)))
                    });
            }

            // DisplayName is written only when it differs from a default Sequence's name and is
            // not empty, so implicit wrappers do not carry it.
            if (!ParamListModelFactory.ImplicitSequenceDisplayNames.Contains(sequenceHandler.DisplayName))
            {
                delegateBody.Properties.TryAdd(
                    key: "DisplayName",
                    value: new StringLiteralModel { Value = sequenceHandler.DisplayName });
            }
        }
        else if (_options.SimulateModelOutput)
        {
            // In simulated output a Sequence handler is unwrapped into its children, and any other
            // handler becomes a one-item array. Nested sequences are then flattened. This branch
            // skips the current-activity check and the DisplayName.
            Activity[] handlerActivities = hasSequenceHandler == true
                ? ((Sequence)handler).Activities.ToArray()
                : [(Activity)handler];
            var handlerParam = new ParameterListModel
            {
                Values = await Task.WhenAll(
                    handlerActivities.Select(async a =>
                        await _activitySerializer().SerializeActivityAsync(a, context)))
            };
            delegateBody.Properties.TryAdd(
                key: "Handler",
                value: handlerParam.FlattenNestedSequences());
        }
        else
        {
            // A non-Sequence handler, when output is not simulated, is stored as a single activity
            // model rather than a list.
            delegateBody.Properties.TryAdd(
                key: "Handler",
                value: await _activitySerializer().SerializeActivityAsync((Activity)handler, context));
        }
        // This uses the same test as the push above, so only a scope that was pushed gets removed.
        if (!argsAsVariables.IsEmpty)
            context.ScopedVariables.TryPop(out _);

        return delegateBody;
    }

    /// <summary>
    /// Adds a name and type model for the named delegate argument and records that argument in the
    /// scope map. It returns false and adds nothing when the property holds null. Type names keep
    /// their namespaces. If two arguments share a name, TryAdd keeps the first type in the scope
    /// map, but both appear in the list.
    /// </summary>
    private static bool TryAddDelegateArgument(
        string propName,
        object body,
        Type runtimeType,
        ref List<ObjectModel> delegateArgs,
        ConcurrentDictionary<string, Type> scopedVariables)
    {
        if (TryParseDelegateArgument(propName, runtimeType, body, out var modelName, out var modelType))
        {
            var argModel = ObjectModel.From(
                ("name", new StringLiteralModel { Value = modelName }),
                ("type", new StringLiteralModel { Value = modelType.GetClosedGenericTypeName(removeNamespace: false) }));
            delegateArgs.Add(argModel);
            scopedVariables.TryAdd(modelName, modelType);
            return true;
        }
        return false;
    }

    private static bool TryParseDelegateArgument(
        string propName,
        Type runtimeType,
        object body,
        out string modelName,
        out Type modelType)
    {
        // The property is read by reflection and cast to DelegateArgument. An unset argument gives
        // an empty name, a null type and false.
        var arg = (DelegateArgument)runtimeType.GetProperty(propName).GetValue(body);
        if (arg is null)
        {
            modelName = string.Empty;
            modelType = null;
            return false;
        }
        modelName = arg.Name;
        modelType = arg.Type;
        return true;
    }

    private async Task<ObjectModel> ConvertDictionaryToObjectModelAsync(object value, LMYamlSerializerContext context)
    {
        // The value type is taken as the second generic argument, which is passed on as the
        // declared type of each entry.
        var valueDeclaredType = value.GetType().GetGenericArguments()[1];
        var objectModel = new ObjectModel();
        // Keys are enumerated through the reflected Keys property and each value is read through
        // the Item indexer, so any generic dictionary type works without a shared interface.
        var collection = (System.Collections.IEnumerable)_memberRetriever.GetCachedProperty(value, "Keys")!.GetValue(value)!;
        var indexerProp = _memberRetriever.GetCachedProperty(value, "Item")!;

        foreach (var key in collection)
        {
            var resultDict = objectModel.Properties;
            var currentValue = indexerProp.GetValue(value, [key]);
            // A null key is written under DictionaryNullKey. Keys whose ToString results are equal
            // collide, and TryAdd keeps the first entry.
            var keyStr = key?.ToString() ?? WorkflowUtils.DictionaryNullKey;

            if (currentValue == null)
            {
                // Null values are kept as explicit null entries only when SkipNull is off.
                // Otherwise they are omitted.
                if (!_options.SkipNull)
                {
                    resultDict.TryAdd(keyStr, null);
                }
                continue;
            }

            var runtimeType = currentValue.GetType();
            // ConvertItemToParamModel receives a fallback that serializes the entry as a nested
            // object, annotated when its runtime type requires it. A null result drops the entry.
            var modelParam = await ConvertItemToParamModel(
                currentValue,
                valueDeclaredType,
                async () => await ConvertNestedObjectToObjectModel(currentValue, context, RequiresTypeAnnotation(valueDeclaredType, runtimeType)),
                context);
            if (modelParam != null)
            {
                resultDict.TryAdd(keyStr, modelParam);
            }
        }
        return objectModel;
    }

    private async Task<ObjectModel?> ConvertNestedObjectToObjectModel(object nestedObject, LMYamlSerializerContext context, bool annotate = false)
    {
        var nestedValueModel = new ObjectModel();
        // The property serializer fills the new model's properties directly.
        await _propertySerializer().SerializeParamsAsync(nestedObject, nestedValueModel.Properties, context);
        // Returns null when nothing was written, so an object whose properties all get skipped
        // disappears. The annotation is added after this check, so it never makes an empty object
        // count as non-empty.
        if (nestedValueModel.Properties.Count == 0)
            return null;
        if (annotate)
            AddTypeAnnotation(nestedObject.GetType(), nestedValueModel.Properties);
        return nestedValueModel;
    }

    private ObjectModel? ConvertSerializableToObjectModel(object value, LMYamlSerializerContext context)
    {
        var objectModel = new ObjectModel();
        // The attribute is read from the runtime type, and its converter type name is resolved
        // against the context's namespace imports.
        var typeConverterName = ((TypeConverterAttribute)value
            .GetType()
            .GetCustomAttribute(typeof(TypeConverterAttribute)))
            .ConverterTypeName;

        if (!_typeNameResolver.TryFindType(typeConverterName, context.NamespaceImports, out var converterType))
        {
            context.ThrowOrAddError($"Failed to resolve the type converter type: {typeConverterName}.", _options.AbortOnUnsupportedTypes);
            return null;
        }

        // Instantiate the type converter
        var converter = (TypeConverter)Activator.CreateInstance(converterType);
        // Check if the converter can convert to and from 'string'
        if (!converter.CanConvertFrom(typeof(string)) || !converter.CanConvertTo(typeof(string)))
        {
            context.ThrowOrAddError(
                $"Unsupported type converter: {typeConverterName}. The only supported source type is string.",
                _options.AbortOnUnsupportedTypes);
            return null;
        }
        // On success the model mirrors the type-converter branch: the invariant string goes under
        // "source", with an annotation naming the converter type.
        objectModel.Properties.Add(
            key: "source",
            value: new StringLiteralModel { Value = converter.ConvertToInvariantString(value) });
        AddTypeAnnotation(converterType, objectModel.Properties);
        return objectModel;
    }
}
