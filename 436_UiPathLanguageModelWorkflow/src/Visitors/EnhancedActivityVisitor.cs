/*
 * Applies option-controlled rewrites to built-in workflow activities, matching them by substring
 * of the type's full name. With ReplaceWriteLine, a WriteLine becomes a LogMessage and its Text
 * parameter moves to Message. With EnhanceSystemActivities, an Assign becomes a typed generic
 * UiPath Assign. Both checks run in turn on every call.
 */
using System;
using System.Activities;
using System.Threading.Tasks;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class EnhancedActivityVisitor : IEnhancedActivityVisitor
{
    private readonly SerializationOptions _serializationOptions;

    public EnhancedActivityVisitor(SerializationOptions serializationOptions)
    {
        _serializationOptions = serializationOptions;
    }

    public Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        var type = activity.GetType();
        if (_serializationOptions.ReplaceWriteLine 
            && type.FullName.Contains("System.Activities.Statements.WriteLine") 
            && result.Params.TryGetValue("Text", out var param))
        {
            result.Type = "UiPath.Core.Activities.LogMessage";
            // The same parameter object is moved under the new key; it is added before Text is
            // removed.
            result.Params.Add("Message", param);
            result.Params.Remove("Text");
        }

        if (_serializationOptions.EnhanceSystemActivities && type.FullName.Contains("System.Activities.Statements.Assign"))
        {
            ActivityVisitorUtils.MorphToGenericAssign(activity, result, context);
        }

        return Task.CompletedTask;
    }
}
