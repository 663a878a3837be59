/*
 * Project shape that uses snake_case keys for creator, updater and prefix, built by copying a
 * ProjectDto.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ProjectLegacyDto : ProjectDto
{
    /// <summary>
    /// The constructor copies the base fields, the prefix and IsActive. IsAuthorizationEnabled and
    /// IsSapConfigured are not copied, so they keep false.
    /// </summary>
    public ProjectLegacyDto(ProjectDto src)
    {
        Id = src.Id;
        Name = src.Name;
        Description = src.Description;
        Created = src.Created;
        CreatedBy = src.CreatedBy;
        Updated = src.Updated;
        UpdatedBy = src.UpdatedBy;
        ProjectPrefix = src.ProjectPrefix;
        IsActive = src.IsActive;
    }

    /// <summary>
    /// The parameterless constructor lets callers or a serializer fill the properties themselves.
    /// </summary>
    public ProjectLegacyDto()
    {
    }

    [JsonProperty("created_by")]
    public override Guid? CreatedBy { get; set; }

    [JsonProperty("updated_by")]
    public override Guid? UpdatedBy { get; set; }

    [JsonProperty("project_prefix")]
    public override string ProjectPrefix { get; set; }
}
