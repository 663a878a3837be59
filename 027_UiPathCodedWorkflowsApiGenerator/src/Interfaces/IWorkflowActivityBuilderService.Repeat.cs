/*
 * Declares a single operation that builds a System.Activities ActivityBuilder from method metadata
 * and an existing DynamicActivity.
 */
using System.Activities;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces;

public interface IWorkflowActivityBuilderService
{
    ActivityBuilder ConstructActivityBuilder(MethodMetadata methodMetadata, DynamicActivity activity);
}
