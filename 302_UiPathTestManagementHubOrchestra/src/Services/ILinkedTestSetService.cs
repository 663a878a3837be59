/*
 * Contract for stored links between projects and Orchestrator test sets: lookups, creation,
 * updates, marking as deleted via UpdateAsDeletedAsync, invalidation and deletion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface ILinkedTestSetService
    {
        Task<IList<LinkedTestSetWithFolderDto>> GetAllAsync();
        Task<LinkedTestSetWithFolderDto> GetByIdAsync(Guid id);
        Task<LinkedTestSetDto> GetByProjectAndOrchestratorTestSetKeysAsync(Guid projectId, TestSetKeysDto testSetKeys);
        /// <summary>
        /// Without a project id, one test set's keys can match several links, so this returns a
        /// sequence. The project-scoped lookup above returns a single link.
        /// </summary>
        Task<IEnumerable<LinkedTestSetDto>> GetByOrchestratorTestSetKeysAsync(TestSetKeysDto testSetKeys);
        Task<LinkedTestSetDto> CreateAsync(CreateLinkedTestSet createCmd);
        Task<LinkedTestSetDto> UpdateAsync(UpdateLinkedTestSet updateCmd);
        Task<LinkedTestSetDto> UpdateTmTestSetIdAsync(UpdateLinkedTestSetTmTestSetId updateCmd);
        Task<LinkedTestSetDto> UpdateAsDeletedAsync(UpdateAsDeletedLinkedTestSet updateCmd);
        /// <summary>
        /// Takes its ids as params, so one call can invalidate several links, or none when called
        /// with no arguments.
        /// </summary>
        Task InvalidateLinkedTestSetsAsync(params Guid[] ids);
        Task DeleteAsync(DeleteLinkedTestSet deleteCmd);
    }
}
