/*
 * Produces a XAML wrapper for one method, given the assembly name it belongs to.
 */
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface IActivityXamlWrapperGenerator
    {
        void GenerateXamlWrapper(MethodMetadata methodMetadata, string assemblyName);
    }
}
