/*
 * Rewrites UiPath assign activities in a model. With EnhanceSystemActivities, each AssignOperation
 * becomes a typed generic Assign. With SimulateModelOutput, a MultipleAssign becomes a Sequence
 * whose Activities list holds one assign model per operation.
 */
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class MultipleAssignVisitor : IMultipleAssignVisitor
{
    private readonly SerializationOptions _serializationOptions;

    public MultipleAssignVisitor(SerializationOptions serializationOptions)
    {
        _serializationOptions = serializationOptions;
    }

    public Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        var type = activity.GetType();
        if (_serializationOptions.EnhanceSystemActivities && type.FullName.Contains("UiPath.Core.Activities.AssignOperation"))
        {
            ActivityVisitorUtils.MorphToGenericAssign(activity, result, context);
        }

        // Turn MultipleAssign into a Sequence of Assigns
        if (_serializationOptions.SimulateModelOutput && type.FullName.Contains("UiPath.Core.Activities.MultipleAssign"))
        {
            FlattenMultipleAssign(result);
        }

        return Task.CompletedTask;
    }

    private void FlattenMultipleAssign(ActivityModel result)
    {
        result.Type = "System.Activities.Statements.Sequence";
        List<ActivityModel> assigns = new();
        // AssignOperations must exist and be a parameter list of ActivityModel items, otherwise
        // the indexer or a cast throws.
        foreach (ActivityModel assignOp in ((ParameterListParamModel)result.Params["AssignOperations"]).Values.Cast<ActivityModel>())
        {
            if (_serializationOptions.EnhanceSystemActivities)
            {
                // With EnhanceSystemActivities on, each operation model is reused as it is.
                assigns.Add(assignOp);
            }
            else
            {
                // Otherwise a plain built-in Assign is built that carries only DisplayName,
                // Thought, To and Value; any other parameter of the operation is dropped.
                ActivityModel actuallyMrAssign = new()
                {
                    DisplayName = assignOp.DisplayName,
                    Thought = assignOp.Thought,
                    Type = "System.Activities.Statements.Assign"
                };

                // To and Value must both be present as ExpressionModel instances.
                ExpressionModel to = (ExpressionModel)assignOp.Params["To"];
                ExpressionModel value = (ExpressionModel)assignOp.Params["Value"];

                ObjectModel obj = ObjectModel.From(("To", to), ("Value", value));
                actuallyMrAssign.Params = obj.Properties;

                assigns.Add(actuallyMrAssign);
            }
        }

        result.Params.Remove("AssignOperations");
        // For example, three operations give a Sequence whose Activities list has three assign
        // models in their original order.
        result.Params.Add("Activities", ParameterListParamModel.From(assigns.ToArray()));
    }
}
