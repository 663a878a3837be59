/*
 * Asynchronously builds an Activity of a given type from its model; WithDecodeConfig returns a
 * configurator with the decode flag set.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IDynamicActivityConfigurator
{
    Task<Activity> ConfigureAsync(Type activityType, ActivityModel activityModel, WorkflowGeneratorContext context);

    IDynamicActivityConfigurator WithDecodeConfig(bool decodeConfiguration);
}
