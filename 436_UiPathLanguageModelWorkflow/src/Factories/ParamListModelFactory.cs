/*
 * Builds list-shaped YAML models for activity enumerables, Sequences, single activities and other
 * enumerables that are neither strings nor dictionaries. Child activities go through the activity
 * serializer. CreateYamlModelAsync checks the same categories as Accepts in a fixed order and
 * throws when none matches.
 */
using System.Activities;
using System.Activities.Statements;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Factories;

internal class ParamListModelFactory : CommonYamlModelCreation, IParamListModelFactory
{
    /// <summary>
    /// [DI CTOR] Creates a new instance using a deserialized model.
    /// </summary>
    public ParamListModelFactory(
        SerializationOptions options,
        ICodeConverterService codeConverter,
        Func<IActivitySerializer> activitySerializer,
        Func<IPropertySerializer> propertySerializer)
        : base(options, codeConverter, activitySerializer, propertySerializer)
    {
    }

    /// <summary>
    /// These are the display names that mark a Sequence as implicit: a new Sequence's default name
    /// and the empty string. ObjectModelFactory uses them to decide whether to write a handler's
    /// DisplayName.
    /// </summary>
    internal static readonly IEnumerable<string> ImplicitSequenceDisplayNames = [new Sequence().DisplayName, string.Empty];

    /// <inheritdoc/>
    public bool Accepts(object value)
    {
        var type = value?.GetType();
        return
            type != null &&
            (value.IsWorkflowActivityEnumerable() ||
                type.IsAssignableTo(typeof(Sequence)) ||
                type.IsWorkflowActivity() ||
                type.IsEnumerableNonStringNonDict());
    }

    /// <inheritdoc/>
    public async Task<ParameterModel?> CreateYamlModelAsync(object value, Type declaredType, LMYamlSerializerContext context)
    {
        ParameterModel? yamlModel = null;
        var valueType = value.GetType();

        // Activity enumerables are checked first. An empty one gives null rather than an empty
        // list.
        if (value.IsWorkflowActivityEnumerable())
        {
            var activitiesEnum = (IEnumerable<Activity>)value;
            if (activitiesEnum.Any())
            {
                yamlModel = await ConvertSequenceToParamList(activitiesEnum, context);
            }
        }
        else if (valueType.IsAssignableTo(typeof(Sequence)))
        {
            // A Sequence returns straight away with whatever SerializeSequence produces.
            return await SerializeSequence(value, context);
        }
        else if (valueType.IsWorkflowActivity())
        {
            var activityModel = await _activitySerializer().SerializeActivityAsync((Activity)value, context);
            yamlModel = activityModel;
            // In simulated output a single activity is wrapped in a one-item list, so it has the
            // same shape as a body list.
            if (_options.SimulateModelOutput)
            {
                yamlModel = ParameterListModel.From(activityModel);
            }
        }
        else if (valueType.IsEnumerableNonStringNonDict())
        {
            var paramList = await ConvertEnumerableToParamListAsync((System.Collections.IEnumerable)value, declaredType, context);
            // An empty list is dropped only when SkipNull is set. Otherwise it is written as an
            // empty list.
            if (!_options.SkipNull || paramList.Values.Any())
                yamlModel = paramList;
        }
        else
        {
            throw new InvalidOperationException($"Failed to instantiate a ParamList from the given input: {value}");
        }
        return yamlModel;
    }
}
