/*
 * Changes an assign-like activity model into a generic UiPath Assign and infers its type argument.
 * The type comes from the To parameter, or from Value when To gives nothing or an Object type.
 * Each side first uses an explicit expression type, then the generic argument of the activity's
 * property value, then a scope variable named in the expression text. When nothing is found, the
 * type is System.Object.
 */
using System;
using System.Activities;
using System.Linq;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal static class ActivityVisitorUtils
{
    public static void MorphToGenericAssign(Activity activity, ActivityModel result, LMYamlSerializerContext context)
    {
        result.Params.TryGetValue("To", out var toParam);
        string type = (toParam as IValueParameterModel) is {} toValueParam 
            ? InferArgPropertyType(activity, toValueParam, "To", context) 
            : null;
        
        if (type == null || type.Contains("Object"))
        {
            result.Params.TryGetValue("Value", out var valParam);
            type = (valParam as IValueParameterModel) is {} valueParam 
                ? InferArgPropertyType(activity, valueParam, "Value", context)
                : null;
        }

        result.Type = $"UiPath.Core.Activities.Assign<{type ?? "System.Object"}>";
        result.Id = null;
    }

    private static string InferArgPropertyType(Activity activity, IValueParameterModel param, string propName, LMYamlSerializerContext context)
    {
        if (param is ExpressionModel expr && expr.__type != null)
        {
            return expr.__type;
        }

        string type = null;
        // The activity must have a public property named propName with a non-null value, otherwise
        // this line or the next throws.
        var value = activity.GetType().GetProperty(propName)!.GetValue(activity);
        if (value.GetType().IsConstructedGenericType)
        {
            type = value.GetType().GetGenericArguments()[0].GetClosedGenericTypeName();
        }

        if (type == null || type.Contains("Object"))
        {
            // Matching is by substring of the expression text, and the first scope variable whose
            // name appears wins. For example, the value "count + 1" picks up the type of a
            // variable named "count".
            if (context.GetCurrentScopeVariables().Any(kv => param.Value.Contains(kv.Key)))
            {
                type = context.GetCurrentScopeVariables().First(kv => param.Value.Contains(kv.Key)).Value.GetClosedGenericTypeName();
            }
        }

        return type;
    }
}
