/*
 * Sets target properties from parameter models, either one named property or a whole bag;
 * WithWorkflowGeneratorContext returns a configurator bound to that context.
 */
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface ICoreActivityConfigurator
{
    Task TrySetNewActivityFromModelAsync(ParameterModel model, object target, string propertyName);
    Task SetPropertiesBagAsync(IDictionary<string, ParameterModel> newParams, object target);
    ICoreActivityConfigurator WithWorkflowGeneratorContext(WorkflowGeneratorContext context);
}
