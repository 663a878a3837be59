using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Services;

/// <summary>
/// Project contract; the paged queries limit results to projects the current user can reach.
/// </summary>
public interface IProjectService
{
    /// <summary>
    /// Returns every project, with no paging.
    /// </summary>
    Task<IEnumerable<ProjectDto>> GetAll();

    /// <summary>
    ///     Retrieves a filtered, searched and sorted page of projects filtered by project ids coming from the current user info
    /// </summary>
    /// <param name="projectsQuery">The query for the projects to retrieve</param>
    /// <returns>Await for the paged projects</returns>
    Task<PagingModel<ProjectDto>> GetProjectsAsync(PagingSortingSearchRequestModel projectsQuery);

    /// <summary>
    /// Plain lookup by id; the overload below lets the caller say whether a missing project throws.
    /// </summary>
    Task<ProjectDto> GetByIdAsync(Guid projectId);

    /// <summary>
    /// throwNotFound chooses between throwing and returning for a missing project.
    /// </summary>
    Task<ProjectDto> GetByIdAsync(Guid projectId, bool throwNotFound);

    /// <summary>
    /// Finds a project by its prefix.
    /// </summary>
    Task<ProjectDto> GetByProjectPrefixAsync(string projectPrefix);

    /// <summary>
    /// Tells whether a prefix is already taken, so one can be checked before creating a project.
    /// </summary>
    Task<bool> CheckPrefixExistAsync(string prefix);

    /// <summary>
    /// Creates a project and returns it as stored.
    /// </summary>
    Task<ProjectDto> CreateAsync(CreateProject createProject);

    /// <summary>
    /// Updates a project and returns it as stored.
    /// </summary>
    Task<ProjectDto> UpdateAsync(UpdateProject updateProject);

    /// <summary>
    ///     Retrieves a filtered, searched and sorted page of light projects; no histogram of different items is generated
    /// </summary>
    /// <param name="requestModel">Requested page data</param>
    /// <param name="searchToken">The search token to filter the projects on</param>
    [Obsolete("Deprecated. Should use the new paging function.")]
    Task<PagingModel<ProjectLegacyDto>> GetPagedAndSortedWithSearch(PagingAndSortingRequestModel requestModel,
        string searchToken);

    /// <summary>
    /// Deletes a project described by the command.
    /// </summary>
    Task DeleteAsync(DeleteProject deleteProject);

    /// <summary>
    /// Returns the ids of all projects the current user can reach; the paged queries filter with
    /// these.
    /// </summary>
    Task<IEnumerable<Guid>> GetProjectIdsAccessibleByCurrentUserAsync();
}
