/*
 * Contract for UIAActivityConfigurator: it merges runs of empty sequence models, tests a model for
 * being one, and creates an NApplicationCard activity.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IUIAActivityConfigurator
{
    IEnumerable<ActivityModel> CoalesceConsecutiveInvalidSequences(List<ActivityModel> activityList, WorkflowGeneratorContext context);

    Activity CreateNApplicationCardActivity(string displayName, string promptValue);

    bool IsInvalidSequence(ParameterModel model, WorkflowGeneratorContext context);
}
