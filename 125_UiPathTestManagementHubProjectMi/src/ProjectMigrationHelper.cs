/*
 * Turns a migration job's stored options into typed import or export option objects by writing
 * them out as compact JSON and deserialising that text, and builds the display strings used for a
 * project and a user in notifications.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration;

public static class ProjectMigrationHelper
{
    public static ProjectImportJobOptionsDto GetProjectImportJobOptions(ProjectMigrationJobDto migrationJob)
    {
        return JsonConvert.DeserializeObject<ProjectImportJobOptionsDto>(migrationJob.Options.ToString(Formatting.None))!;
    }

    public static ProjectExportJobOptionsDto GetProjectExportJobOptions(ProjectMigrationJobDto migrationJob)
    {
        return JsonConvert.DeserializeObject<ProjectExportJobOptionsDto>(migrationJob.Options.ToString(Formatting.None))!;
    }

    public static string GetProjectNameForNotification(ProjectDto projectDto)
    {
        return projectDto.Name + " (" + projectDto.Prefix + ")";
    }

    public static string GetUserNameForNotification(UiPath.TestManagementHub.UserManagement.Abstractions.DTOs.UserDto userDto)
    {
        // Falls back from first name to email, and to the literal "user" when the DTO itself is
        // null or both fields are null.
        return userDto?.FirstName ?? userDto?.Email ?? "user";
    }
}
