using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

/// <summary>
/// Base class for the project migration job options.
/// </summary>
[IntroducedIn("1.0.0")]
public class ProjectMigrationJobOptionsBaseDto : BaseDto
{
    
}
