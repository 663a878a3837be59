using System.Reflection;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Models;

/// <summary>Reads the activities metadata that an activities assembly carries.</summary>
public interface IActivitiesMetadataReader
{
    /// <summary>The assembly's activities metadata; null when it carries none.</summary>
    ActivitiesAssemblyInformation ParseActivityMetadata(Assembly assembly);
}
