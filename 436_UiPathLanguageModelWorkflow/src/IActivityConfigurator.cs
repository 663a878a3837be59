/*
 * Declares the operations for collapsing runs of invalid parameter models and for building a new
 * activity from a model under a named property of a parent activity.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow;
internal interface IActivityConfigurator
{
    IEnumerable<ParameterModel> CoalesceConsecutiveInvalidSequences(List<ParameterModel> paramList, WorkflowGeneratorContext context);

    void TrySetNewActivityFromModel(ParameterModel model, Activity parentActivity, string propertyName, WorkflowGeneratorContext context);
}
