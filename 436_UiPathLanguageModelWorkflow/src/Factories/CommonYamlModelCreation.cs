/*
 * Turns runtime values into parameter models for YAML output: activities, sequences, collections,
 * stringifiable values, expressions and plain objects. ConvertItemToParamModel is the dispatcher.
 * A collection recurses through ConvertEnumerableToParamListAsync, which sends each item back to
 * the dispatcher with a callback that serializes an object's properties. Expressions may detour
 * through data mapping, which converts each mapping input back through the expression path.
 * SkipNull decides whether null or empty results are dropped. RequiresTypeAnnotation and
 * AddTypeAnnotation record a "__type" when the runtime type derives from the declared type.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Platform;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.Platform.Activities.DataMapping;
using UiPath.Platform.DataMapping;

namespace UiPath.LanguageModel.Workflow.Factories;

internal abstract class CommonYamlModelCreation
{
    protected readonly SerializationOptions _options;
    protected readonly ICodeConverterService _codeConverter;

    /// <summary>
    /// The serializers are stored as factory delegates and invoked at each use, here and in all the
    /// methods below.
    /// </summary>
    protected readonly Func<IActivitySerializer> _activitySerializer;
    protected readonly Func<IPropertySerializer> _propertySerializer;

    protected CommonYamlModelCreation(SerializationOptions options,
        ICodeConverterService codeConverter, Func<IActivitySerializer> activitySerializer,
        Func<IPropertySerializer> propertySerializer)
    {
        _options = options;
        _codeConverter = codeConverter;
        _activitySerializer = activitySerializer;
        _propertySerializer = propertySerializer;
    }

    /// <summary>
    /// Builds the list in place: paramList is the same instance as result.Values, so the items
    /// added in the loop show up in the returned model.
    /// </summary>
    protected async Task<ParameterListModel> ConvertEnumerableToParamListAsync(IEnumerable enumerableProp, Type declaredType, LMYamlSerializerContext context)
    {
        List<ParameterModel> paramList = [];
        ParameterListModel result = new()
        {
            Values = paramList
        };

        foreach (var item in enumerableProp)
        {
            if (item == null)
            {
                // A null item is kept as a null entry only when SkipNull is off. This keeps the
                // positions of a list like [a, null, b].
                if (!_options.SkipNull)
                {
                    paramList.Add(null);
                }
                continue;
            }

            var runtimeType = item.GetType();

            // This is the declared element type of the collection. Each item's runtime type is
            // compared with it to decide whether the item needs a type annotation.
            Type nestedType = declaredType.GetEnumerableNestedType();

            // The callback runs only for instantiable items. It serializes the item's public
            // parameters into a fresh ObjectModel.
            var paramModel = await ConvertItemToParamModel(item, nestedType, async () =>
            {
                ObjectModel objectModel = new();
                await _propertySerializer().SerializeParamsAsync(item, objectModel.Properties, context);

                // An object with no serialized properties is dropped when SkipNull is on;
                // otherwise it stays as an empty object.
                if (objectModel.Properties.Count == 0 && _options.SkipNull)
                {
                    return null;
                }

                // Only objects that have properties get a "__type" entry, and only when the
                // runtime type is a subtype of the element type.
                if (objectModel.Properties.Count != 0 && RequiresTypeAnnotation(nestedType, runtimeType))
                {
                    AddTypeAnnotation(runtimeType, objectModel.Properties);
                }

                return objectModel;
            }, context);

            // A null from the dispatcher (skipped or unsupported) is never added, even when
            // SkipNull is off. This differs from null items, which are added at the null check
            // above.
            if (paramModel != null)
            {
                paramList.Add(paramModel);
            }
        }

        return result;
    }

    /// <summary>
    /// The order of checks matters. A Sequence is also an Activity, so it must be tested first to
    /// reach the sequence handling. Collections are tested before stringifiable and expression
    /// types.
    /// </summary>
    protected async Task<ParameterModel> ConvertItemToParamModel(object value, Type declaredType, Func<Task<ParameterModel>> handleInstantiables, LMYamlSerializerContext context)
    {
        var type = value.GetType();

        if (type.IsAssignableTo(typeof(Sequence)))
        {
            return await SerializeSequence(value, context);
        }

        if (type.IsAssignableTo(typeof(Activity)))
        {
            return await _activitySerializer().SerializeActivityAsync((Activity)value, context);
        }

        if (type.IsEnumerableNonStringNonDict())
        {
            var enumerableListModel = await ConvertEnumerableToParamListAsync((IEnumerable)value, declaredType, context);
            // An empty collection becomes null under SkipNull, so the containing property or list
            // leaves it out.
            if (!enumerableListModel.Values.Any() && _options.SkipNull)
            {
                return null;
            }
            return enumerableListModel;
        }

        if (type.IsStringifiable())
        {
            var valueParam = ConvertStringifiableToValueModel(value, declaredType);
            // A null or empty string value counts as absent under SkipNull.
            if (string.IsNullOrEmpty(valueParam.Value) && _options.SkipNull)
            {
                return null;
            }
            return valueParam;
        }

        if (type.IsOrWrapsExpression())
        {
            return await ConvertExpressionToParamModel(value, declaredType, context);
        }

        if (type.IsInstantiable())
        {
            return await handleInstantiables();
        }

        // This throws InvalidOperationException when AbortOnUnsupportedTypes is set. Otherwise it
        // records the message, prefixed with the configured target's id if there is one, and
        // returns null.
        context.ThrowOrAddError($"Unsupported item type ({type}) to serialize.", _options.AbortOnUnsupportedTypes);

        return null;
    }

    protected async Task<ParameterModel> SerializeSequence(object value, LMYamlSerializerContext context)
    {
        var sequence = (Sequence)value;
        var childActivities = sequence.Activities;

        // The whole sequence is serialized first. If the result is marked as the current activity,
        // it is returned on its own as a one-element list.
        var (hasCurrentActivity, currentActivityListModel) = await HasCurrentActivity(sequence, context);

        if (hasCurrentActivity)
        {
            return currentActivityListModel;
        }

        if (childActivities.Count > 0)
        {
            // handle sequences created implicitly by the API as plain Lists
            if (ParamListModelFactory.ImplicitSequenceDisplayNames.Contains(sequence.DisplayName) || _options.SimulateModelOutput)
            {
                return await ConvertSequenceToParamList(childActivities, context);
            }
            // otherwise, serialize it to ActivityModel
            return await _activitySerializer().SerializeActivityAsync(sequence, context);
        }

        // A sequence with no children and no current-activity mark produces null.
        return null;
    }

    protected async Task<ParameterModel> ConvertSequenceToParamList(IEnumerable<Activity> childActivities, LMYamlSerializerContext context)
    {
        // Children already in ProcessedActivities are skipped. The rest are serialized
        // concurrently, and Task.WhenAll returns the results in the children's original order.
        ParameterModel[] serializedActivities = await Task.WhenAll(childActivities
            .Where(childActivity => !context.ProcessedActivities.Contains(childActivity))
            .Select(activity => _activitySerializer().SerializeActivityAsync(activity, context))
            .ToList());

        var paramList = ParameterListModel.From(serializedActivities);

        if (_options.SimulateModelOutput)
        {
            // When simulating model output, nested sequence lists are flattened into this one.
            paramList = SerializerUtils.FlattenNestedSequences(paramList);
        }

        return paramList;
    }

    protected IValueParameterModel ConvertStringifiableToValueModel(object value, Type declaredType)
    {
        var runtimeType = value.GetType();

        // If the runtime type derives from the declared type, the text becomes an ExpressionModel
        // so it can carry __type. Otherwise it stays a plain string literal.
        if (RequiresTypeAnnotation(declaredType, runtimeType))
        {
            ExpressionModel expressionModel = new()
            {
                Value = value.ToString() ?? string.Empty
            };
            AddTypeAnnotation(runtimeType, expressionModel);
            return expressionModel;
        }

        return new StringLiteralModel
        {
            Value = value.ToString() ?? string.Empty
        };
    }

    protected async Task<ParameterModel> ConvertExpressionToParamModel(object value, Type declaredType, LMYamlSerializerContext context)
    {
        // HandleDataMapping returns null for anything that is not a data-mapping argument, so such
        // values fall through to normal expression conversion.
        if (PlatformInformation.HasFeature("DataMappingWorkflow"))
        {
            var dataMappingTask = HandleDataMapping(value, context);
            if (dataMappingTask != null)
            {
                return await dataMappingTask;
            }
        }

        var runtimeType = value.GetType();

        // A code converter is passed only when ConvertVBExpressions is set; otherwise the helper
        // gets null.
        IValueParameterModel paramModel = await SerializerUtils.ConvertToParamModelAsync(runtimeType, value, context,
            _options.ConvertVBExpressions ? _codeConverter : null);

        if (string.IsNullOrEmpty(paramModel.Value) && _options.SkipNull)
        {
            return null;
        }

        if (RequiresTypeAnnotation(declaredType, runtimeType))
        {
            // AddTypeAnnotation can only tag an ExpressionModel or a dictionary, so a string
            // literal is rewrapped as an expression before the annotation is added.
            if (paramModel is StringLiteralModel)
            {
                paramModel = new ExpressionModel
                {
                    Value = paramModel.Value
                };
            }
            AddTypeAnnotation(runtimeType, paramModel);
        }

        return paramModel;
    }

    /// <summary>
    /// NoInlining keeps this body and the data-mapping types it uses from being compiled into the
    /// caller. Those types are therefore resolved only when this method is first called.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Task<ObjectModel> HandleDataMapping(object value, LMYamlSerializerContext context)
    {
        if (value is Argument { Expression: IDataMappingPocoActivity dataMappingActivity })
        {
            // Only an argument whose expression is a data-mapping activity is handled here. Its
            // mapping inputs become the properties of an object model.
            return ConvertDataMappingToObjectModel(dataMappingActivity.MappingInputs, context);
        }

        return null;
    }

    private async Task<ObjectModel> ConvertDataMappingToObjectModel(List<MappingInput> inputs, LMYamlSerializerContext context)
    {
        ObjectModel objectModel = new();
        var resultDict = objectModel.Properties;

        foreach (var input in inputs)
        {
            if (input.Value == null)
            {
                if (!_options.SkipNull)
                {
                    // TryAdd keeps the first entry when two inputs share a property name. Null
                    // inputs survive as null only when SkipNull is off.
                    resultDict.TryAdd(input.PropertyName, null);
                }
                continue;
            }

            // Each input goes back through the expression path with its own declared property
            // type, so nested data mappings and type annotations are handled the same way.
            var paramModel = await ConvertExpressionToParamModel(input.Value, input.PropertyType, context);
            if (paramModel != null)
            {
                resultDict.TryAdd(input.PropertyName, paramModel);
            }
        }

        return objectModel;
    }

    /// <summary>
    /// Annotation is needed only when the runtime type is instantiable or stringifiable and it
    /// implements the declared interface (matched by name) or strictly derives from the declared
    /// class. Declared In/Out argument subtypes are excluded. For identical types IsSubclassOf is
    /// false, so a value whose runtime type equals its declared type gets no annotation.
    /// </summary>
    protected static bool RequiresTypeAnnotation(Type lhsType, Type rhsType)
    {
        return (rhsType.IsInstantiable() || rhsType.IsStringifiable())
            && ((lhsType.IsInterface && rhsType.GetInterface(lhsType.Name) != null) || rhsType.IsSubclassOf(lhsType))
            && !lhsType.IsSubclassOf(typeof(InArgument))
            && !lhsType.IsSubclassOf(typeof(OutArgument));
    }

    /// <summary>
    /// The name used is the closed generic name of the runtime type. A dictionary gets a "__type"
    /// key, and an existing key is kept because of TryAdd. An ExpressionModel gets its __type
    /// property. Any other bag is left unchanged.
    /// </summary>
    protected static void AddTypeAnnotation(Type toAnnotate, object bag)
    {
        StringLiteralModel typeName = new()
        {
            Value = SerializerUtils.GetClosedGenericTypeName(toAnnotate, false)
        };

        if (bag is IDictionary<string, ParameterModel> properties)
        {
            properties.TryAdd("__type", typeName);
            return;
        }

        if (bag is ExpressionModel expressionModel)
        {
            expressionModel.__type = typeName.Value;
        }
    }

    protected async Task<(bool, ParameterListModel)> HasCurrentActivity(Sequence toAdd, LMYamlSerializerContext context)
    {
        var currentActivity = await _activitySerializer().SerializeActivityAsync(toAdd, context);
        // A null CurrentActivity flag counts as false. In that case the method returns default,
        // which is (false, null).
        if (currentActivity.CurrentActivity.GetValueOrDefault())
        {
            return (true, ParameterListModel.From(currentActivity));
        }

        return default;
    }
}
