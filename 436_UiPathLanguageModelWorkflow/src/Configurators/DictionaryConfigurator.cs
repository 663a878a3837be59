using System.Activities;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Dtx;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Configurators;

/// <summary>
/// Fills properties whose model is an ObjectModel: either a dictionary built from the model's
/// key/value pairs, or a plain instantiable object whose properties are set from the same bag.
/// </summary>
internal class DictionaryConfigurator(
    DeserializationOptions deserializationOptions,
    ITypeNameResolver typeNameResolver,
    IExpressionConfigurator expressionConfigurator,
    ICodeConverterService codeConverter,
    CachedMemberRetriever memberRetriever,
    Func<ICoreActivityConfigurator> coreActivityConfigurator
) : CommonPropertyConfiguration(
        typeNameResolver,
        expressionConfigurator,
        codeConverter,
        deserializationOptions,
        coreActivityConfigurator,
        memberRetriever
    ),
        IDictionaryConfigurator
{
    /// <inheritdoc />
    public async Task ConfigurePropertyAsync(
        object target,
        ParameterModel sourceModel,
        PropertyInfo targetProp,
        WorkflowDeserializerContext context
    )
    {
        var propertyType = targetProp.PropertyType;
        // Only an ObjectModel carries key/value pairs; any other model is reported and the
        // property is left untouched.
        if (sourceModel is not ObjectModel objectModel)
        {
            context.ThrowOrAddError(
                $"Invalid object conversion from {sourceModel.GetType().Name} to {propertyType.GetClosedGenericTypeName()}",
                _deserializationOptions.AbortOnParameterError
            );

            return;
        }

        // A "__type" key means the model names its own concrete type, so it is built from that
        // annotation instead of from the declared property type, and it takes precedence over the
        // dictionary path.
        if (objectModel.Properties.ContainsKey("__type"))
        {
            var innerDictObject = await CreateObjectFromTypeAnnotationAsync(objectModel, context);

            targetProp.SetValue(target, innerDictObject);
        }
        else if (propertyType.IsAssignableToDictionary())
        {
            await SetDictionaryPropertyFromObjectModelAsync(
                target,
                targetProp,
                objectModel,
                context
            );
        }
        else if (propertyType.IsInstantiable())
        {
            // An existing instance is reused so that values set before this call survive; a new
            // one is created only when the property is null.
            var targetObject = targetProp.GetValue(target) ?? Activator.CreateInstance(propertyType);
            await _activityConfigurator().SetPropertiesBagAsync(
                targetObject!,
                objectModel.Properties,
                context
            );

            targetProp.SetValue(target, targetObject);
        }
    }

    /// <summary>
    /// Transforms a param Model of properties into .NET Dictionary
    /// </summary>
    /// <param name="target"></param>
    /// <param name="targetProperty"></param>
    /// <param name="model"></param>
    /// <param name="context"></param>
    private async Task SetDictionaryPropertyFromObjectModelAsync(
        object target,
        PropertyInfo targetProperty,
        ObjectModel model,
        WorkflowDeserializerContext context
    )
    {
        // May return null when the dictionary cannot be obtained and errors are only collected;
        // nothing is filled in that case.
        var targetDict = await GetTargetDict(
            target,
            targetProperty,
            targetProperty.PropertyType,
            context
        );
        if (targetDict is null)
        {
            return;
        }

        // The flags are filled by GetUnderlyingEnumerableType while unwrapping the value type;
        // index 1 tells whether the value type was wrapped.
        IList<bool> deserializedFlags = new List<bool>();
        var keyType = targetProperty.PropertyType.GetGenericArguments()[0];
        var valueType = DeserializerUtils.GetUnderlyingEnumerableType(
            targetProperty.PropertyType.GetGenericArguments()[1],
            ref deserializedFlags
        );

        // Get the method info for Add(TKey, TValue)
        var addMethod = _memberRetriever.GetCachedMethod(
            targetDict!,
            "Add",
            [keyType, targetProperty.PropertyType.GetGenericArguments()[1]]
        );

        foreach (var entry in model.Properties)
        {
            object? key = entry.Key;

            // Model keys are always strings, so enum keys are parsed by name; an unknown name is
            // reported and its entry skipped.
            if (targetProperty.PropertyType.GetGenericArguments()[0].IsEnum)
            {
                if (!Enum.TryParse(keyType, (string)key, out key))
                {
                    context.ThrowOrAddError(
                        $"Failed to parse the key value for {targetDict!.GetType().FullName} from {entry.Key}.",
                        _deserializationOptions.AbortOnParameterError
                    );
                    continue;
                }
            }
            else if (key.ToString() == WorkflowUtils.DictionaryNullKey)
            {
                key = null;
            }

            // Each value is passed as a one-item list because the converter works on sequences of
            // models.
            var list = new List<ParameterModel>();
            list.Add(entry.Value);
            // Check if the second flag is true
            bool isValueWrapped = deserializedFlags.Count > 1 && deserializedFlags[1];

            await foreach (
                var obj in ConvertParamModelsToTypeAsync(list, valueType, isValueWrapped, context)
            )
            {
                // When an Activity is expected but the value converted to a collection of
                // activities, the activities are wrapped in one Sequence so the entry holds a
                // single Activity; items that are not activities are dropped.
                if (valueType == typeof(Activity) && obj is not null && obj.GetType().IsEnumerableNonActivity())
                {
                    var sequence = new System.Activities.Statements.Sequence();
                    foreach (var item in (System.Collections.IEnumerable)obj)
                    {
                        if (item is Activity activity)
                        {
                            sequence.Activities.Add(activity);
                        }
                    }

                    // Only the first converted item is added per key; the break stops after it, so
                    // a key with no converted item adds nothing.
                    addMethod!.Invoke(targetDict, [key, sequence]);
                    break;
                }

                // Add throws on a duplicate key, including a second null-marker key.
                addMethod!.Invoke(targetDict, [key, obj]);

                break;
            }
        }

        // Check if we can write to target property, if not we cannot throw about it as we already
        // added the dictionary entries to the existing dict.
        if (targetProperty.CanWrite)
        {
            targetProperty.SetValue(target, targetDict);
        }
    }

    /// <summary>
    /// Returns the dictionary to fill: the existing one emptied, a new instance, or null after an
    /// error.
    /// </summary>
    private async Task<object?> GetTargetDict(
        object target,
        PropertyInfo targetProperty,
        Type dictTargetType,
        WorkflowDeserializerContext context
    )
    {
        var currentValue = targetProperty.GetValue(target);
        if (currentValue is not null)
        {
            //
            // This builds the Dictionary, it needs to be handled here (instead of a common place) because of chicken&egg, in ObjectModel,
            // no component action is taken to check of the property is to be generated because we consider just by looking at the JSON we cannot know.
            // If the property's already existing, we just do not check it, the op is applied on top of it.
            //
            _memberRetriever.GetCachedMethod(currentValue, "Clear", null)?.Invoke(
                currentValue,
                Array.Empty<object>()
            );
        }
        else if (targetProperty.CanWrite)
        {
            if (dictTargetType.IsInstantiable())
            {
                currentValue = Activator.CreateInstance(targetProperty.PropertyType);
            }
            else if (dictTargetType.GetGenericArguments().Length == 2)
            {
                // Abstract or interface types with two generic arguments, such as
                // IDictionary<K,V>, get a Dictionary<K,V> when that type can be assigned to them.
                var dictConstructedType = typeof(Dictionary<,>).MakeGenericType(
                    dictTargetType.GetGenericArguments()[0],
                    dictTargetType.GetGenericArguments()[1]
                );

                if (!dictConstructedType.IsAssignableTo(dictTargetType))
                {
                    context.ThrowOrAddError(
                        $"Failed to assign a constructed Dictionary generic to: {dictTargetType.GetClosedGenericTypeName()}",
                        _deserializationOptions.AbortOnParameterError
                    );
                    return null;
                }

                currentValue = Activator.CreateInstance(dictConstructedType);
            }
            else
            {
                context.ThrowOrAddError(
                    $"Invalid dictionary type: {dictTargetType.GetClosedGenericTypeName()}",
                    _deserializationOptions.AbortOnParameterError
                );
                return null;
            }
        }
        else if (currentValue is null)
        {
            context.ThrowOrAddError(
                $"The target dictionary type cannot be configured (the property is readonly and null): {dictTargetType.GetClosedGenericTypeName()}",
                _deserializationOptions.AbortOnParameterError
            );

            return null;
        }

        return currentValue;
    }
}
