/*
 * Two Create overloads within a generator context: one from configuration data and a type id, one
 * from an optional model.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IActivityFactoryWrapper
{
    Activity Create(Type activityType, string configurationData, string uiPathActivityTypeId, WorkflowGeneratorContext context);
    Activity Create(Type activityType, WorkflowGeneratorContext context, ActivityModel? model = default);
}
