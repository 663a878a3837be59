/*
 * Declares defect operations that reach across related objects. It creates a defect from a test
 * case log, reads a defect as a plain or connector DTO, and lists paged defects and attachments.
 * It also downloads an attachment and navigates from a defect to its requirements, test execution,
 * test case log and test case, or from a requirement back to defects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface IDefectFacade
{
    Task<DefectDto> CreateAsync(CreateDefectFromTestCaseLog createDefectFromTestCaseLog);
    /// <summary>
    /// Returns the connector view of the defect, whereas GetDefectByIdAsync returns the plain
    /// DefectDto for the same Guid.
    /// </summary>
    Task<ConnectorDefectDto> GetByDefectIdAsync(Guid defectId);
    Task<DefectDto> GetDefectByIdAsync(Guid defectId);
    Task<PagingModel<BaseAttachmentDto>> GetAttachments(Guid defectId, PagingSortingRequestModel pagingSortingRequest);
    /// <summary>
    /// attachmentId is a string, not a Guid like the defect id, and the result is a DownloadDto
    /// rather than attachment metadata.
    /// </summary>
    Task<DownloadDto> DownloadAttachment(Guid defectId, string attachmentId);
    Task<PagingModel<DefectDto>> GetAllAsync(DefectsRequestModel requestModel);
    Task<IEnumerable<RequirementDto>> GetRequirementsByDefectIdAsync(Guid defectId);
    Task<TestExecutionDto> GetTestExecutionByDefectIdAsync(Guid defectId);
    Task<TestCaseLogDto> GetTestCaseLogByDefectIdAsync(Guid defectId);
    Task<TestCaseDto> GetTestCaseByDefectIdAsync(Guid defectId);
    Task DeleteAsync(DeleteDefect deleteDefect);
    Task<IEnumerable<DefectDto>> GetDefectsByRequirementIdAsync(Guid requirementId);
}
