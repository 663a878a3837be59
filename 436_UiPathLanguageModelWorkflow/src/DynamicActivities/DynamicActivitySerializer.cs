/*
 * Converts dynamic activity arguments back into named value parameter models. IsDAP recognises
 * such activities by looking up their full type name in the DAP factory table. One
 * GetDynamicParamsAsync overload walks given key/argument pairs. The other reads the activity's
 * Arguments list and each element's Name and Argument by reflection. Both convert each argument
 * through SerializerUtils.ConvertToParamModelAsync and apply the same skipNull filtering.
 */
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal class DynamicActivitySerializer
{
    public static bool IsDAP(Activity activity)
    {
        // A null FullName is looked up as an empty string.
        return DapConstants.DapActivitiesToFactories.ContainsKey(activity.GetType().FullName ?? "");
    }

    /// <summary>
    /// Return the parameters of a DAP activity. If a property is null, it won't included in the result,
    /// unless skipNull is set to false.
    /// </summary>
    public async Task<IEnumerable<KeyValuePair<string, IValueParameterModel>>> GetDynamicParamsAsync(
        IEnumerable<(string key, Argument value)> arguments,
        ICodeConverterService codeConvertor,
        LMYamlSerializerContext context,
        bool skipNull)
    {
        var paramModelList = new List<KeyValuePair<string, IValueParameterModel>>();
        foreach (var argumentTuple in arguments)
        {
            var argument = argumentTuple.value;

            if (argument is null)
            {
                // A null argument is kept, with a null model, only when skipNull is false.
                if (!skipNull) paramModelList.Add(new(argumentTuple.key, null!));
                continue;
            }

            // Conversion uses the argument's runtime type.
            var valueParamModel = await SerializerUtils.ConvertToParamModelAsync(
                argument.GetType(),
                argumentTuple.key,
                argument,
                context,
                codeConvertor);
            // With skipNull set, models whose value text is null or empty are dropped as well. The
            // key returned by the converter is used, not the input key.
            if (!string.IsNullOrEmpty(valueParamModel.Value.Value) || !skipNull)
            {
                paramModelList.Add(new(valueParamModel.Key, valueParamModel.Value));
            }
        }

        return paramModelList;
    }

    /// <summary>
    /// Return the parameters of a DAP activity. If a property is null, it won't included in the result,
    /// unless skipNull is set to false.
    /// </summary>
    /// <remarks>The model of the Arguments collection should be a DynamicActivityFieldArgument</remarks>
    public async Task<IEnumerable<KeyValuePair<string, IValueParameterModel>>> GetDynamicParamsAsync(
        Activity activity,
        ICodeConverterService codeConvertor,
        LMYamlSerializerContext context,
        bool skipNull)
    {
        if (!IsDAP(activity))
        {
            throw new ArgumentException($"{activity} is not DAP!");
        }

        var argumentsProp = TypeUtils.GetPropertyInfo(activity, DapConstants.NameArguments, null);
        if (argumentsProp == null)
            throw new InvalidOperationException($"Failed to get the {DapConstants.NameArguments} collection property on " + activity?.GetType().FullName);

        var paramModelList = new List<KeyValuePair<string, IValueParameterModel>>();
        var argumentCollection = (IList)argumentsProp.GetValue(activity);
        foreach (var dynArgField in argumentCollection!)
        {
            // Elements are read by reflection, so any element type exposing Name and Argument
            // properties works.
            var nameProp = TypeUtils.GetPropertyInfo(dynArgField, nameof(DynamicActivityFieldArgument.Name), default);
            var argumentProp = TypeUtils.GetPropertyInfo(dynArgField, nameof(DynamicActivityFieldArgument.Argument), default);

            if (nameProp == null || argumentProp == null)
                throw new InvalidOperationException("Couldn't resolve the field argument name and/or value property/properties!");

            var argumentName = (string)nameProp.GetValue(dynArgField);
            var argument = argumentProp.GetValue(dynArgField);
            if (argument is null)
            {
                if (!skipNull) paramModelList.Add(new(argumentName, null!));
                continue;
            }

            // Conversion uses the declared Argument property type rather than the runtime type
            // used by the other overload.
            var valueParamModel = await SerializerUtils.ConvertToParamModelAsync(
                argumentProp.PropertyType,
                argumentName,
                argument,
                context,
                codeConvertor);
            if (!string.IsNullOrEmpty(valueParamModel.Value.Value) || !skipNull)
            {
                paramModelList.Add(new(valueParamModel.Key, valueParamModel.Value));
            }
        }

        return paramModelList;
    }
}
