using System.Reflection;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Models;

/// <summary>Reads an assembly's activities metadata with the shared metadata reader (its embedded metadata file).</summary>
internal sealed class ActivitiesMetadataReaderService : IActivitiesMetadataReader
{
    public ActivitiesAssemblyInformation ParseActivityMetadata(Assembly assembly)
        => assembly == null ? null : ActivitiesMetadataReader.ParseActivityMetadataJson(assembly);
}
