/*
 * Builds an activity builder describing a method, starting from an existing dynamic activity.
 */
using System.Activities;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface IWorkflowActivityBuilderService
    {
        ActivityBuilder ConstructActivityBuilder(MethodMetadata methodMetadata, DynamicActivity builder);
    }
}
