/*
 * Builds method metadata for an activity and its view-model type; a null result leads the context
 * to skip the activity.
 */
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface IMethodInformationBuilderService
    {
        MethodMetadata GenerateMethodInformation(ActivityInformation activityInformation, Type viewModelType);
    }
}
