/*
 * Groups the metadata for one activity with the metadata of its activities assembly and the
 * assembly it came from, as one mutable value type.
 */
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public struct ActivityMetadataInfo
    {
        public ActivityInformation ActivityMetadata { get; set; }

        public ActivitiesAssemblyInformation AssemblyMetadata { get; set; }

        public IAssemblyInfo OriginAssembly { get; set; }
    }
}
