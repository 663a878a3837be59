/*
 * Declares the LLM activity operations: create, update and delete through command objects, lookup
 * by owning object id, reading the stored response by id, purging per option, and enqueueing
 * test-case generation for a requirement, which returns an activity.
 */
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Abstractions.PurgeActivityOptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AISolutions.Services;

public interface ILlmActivityService
{
    Task<LlmActivityDto> CreateLlmActivityAsync(CreateLlmActivityCommand command);

    Task<LlmActivityDto> UpdateLlmActivityAsync(UpdateLlmActivityCommand command);

    Task DeleteLlmActivityAsync(DeleteLlmActivityCommand command);

    Task<List<LlmActivityDto>> GetByObjectIdAsync(Guid objectId);

    /// <summary>
    /// Takes one purge option per call; PurgeExpiredActivitiesTaskHandler calls it once for each
    /// option it holds.
    /// </summary>
    Task PurgeAsync(PurgeAIActivityOptions activityOption);

    Task<LlmActivityDto> EnqueueGenerateTestCasesTaskAsync(GenerateTestCasesForRequirement message);

    Task<object> GetResponseByIdAsync(Guid id);
}
