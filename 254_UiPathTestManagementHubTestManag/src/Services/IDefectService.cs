/*
 * Declares the defect service contract: existence checks, single and paged reads, creation of
 * defects and connector defects, sync status updates, patching, single or bulk deletion, and
 * lookups by test case ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IDefectService
    {
        Task<bool> CheckIfExistsAsync(Guid defectId);
        /// <summary>
        /// throwNotFound defaults to true when omitted; GetConnectorDefectByDefectIdAsync takes the
        /// same optional flag.
        /// </summary>
        Task<DefectDto> GetAsync(Guid defectId, bool throwNotFound = true);
        Task<PagingModel<DefectDto>> GetAllAsync(DefectsRequestModel requestModel);
        Task<DefectDto> CreateAsync(CreateDefect createDefect);
        Task UpdateDefectSyncStatusAsync(UpdateDefectSyncStatus updateDefectSync);
        Task<ConnectorDefectDto> CreateConnectorDefectAsync(CreateConnectorDefect createConnectorDefect);
        Task DeleteAsync(DeleteDefect deleteDefect);
        /// <summary>
        /// Bulk deletion takes raw Guids, whereas DeleteAsync takes a DeleteDefect command.
        /// </summary>
        Task BulkDeleteAsync(IEnumerable<Guid> defectIds);
        Task<ConnectorDefectDto> GetConnectorDefectByDefectIdAsync(Guid defectId, bool throwNotFound = true);
        /// <summary>
        /// Batch form of GetConnectorDefectByDefectIdAsync; it has no throwNotFound flag.
        /// </summary>
        Task<IEnumerable<ConnectorDefectDto>> GetConnectorDefectsByDefectIdsAsync(IEnumerable<Guid> defectIds);
        Task<DefectDto> PatchAsync(Patch<DefectDto> patchDefect);
        Task<IEnumerable<DefectDto>> GetDefectsByTestCaseIdsAsync(IEnumerable<Guid> testCaseIds);
    }
}
