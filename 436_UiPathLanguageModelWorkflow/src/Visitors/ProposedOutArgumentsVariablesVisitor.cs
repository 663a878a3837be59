/*
 * Adds proposed output variables to an activity's model. For an activity whose view-state id
 * reference has proposals, each proposed property that is not already among its parameters is
 * bound to an expression naming the new variable. The variable's name and type are also offered to
 * the context's set of new variables.
 */
using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class ProposedOutArgumentsVariablesVisitor : IActivityModelVisitor
{
    private readonly IDictionary<string, IList<ProposedOutVariable>> _activitiesWithProposedOutVars;

    public ProposedOutArgumentsVariablesVisitor(
        IDictionary<string, IList<ProposedOutVariable>> activitiesWithProposedOutVars)
    {
        _activitiesWithProposedOutVars = activitiesWithProposedOutVars;
    }

    public Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context, LMYamlModel? model = null)
    {
        var activityIdRef = WorkflowViewState.GetIdRef(activity);
        // Activities without an id reference, or without proposals, are returned unchanged.
        if (!string.IsNullOrEmpty(activityIdRef) &&
            _activitiesWithProposedOutVars.TryGetValue(activityIdRef, out var proposedOutVars))
        {
            var missingOutArgsVariables = proposedOutVars
                .Where(v => !activityModel.Params
                    .Any(p => p.Key == v.PropertyName));

            foreach (var newVariable in missingOutArgsVariables)
            {
                context.NewVariables.TryAdd(newVariable.Name, newVariable.Type);
                activityModel.Params[newVariable.PropertyName] = new ExpressionModel
                    { Value = newVariable.Name };
            }
        }

        return Task.CompletedTask;
    }
}
