/*
 * Manages assertions on test case logs. It lists them for one log, fetches one by id, bulk-creates
 * them from a command and uploads a single assertion with an attachment. It also reads and deletes
 * in batches across many log ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces
{
    public interface ITestCaseLogAssertionService
    {
        Task<IEnumerable<TestCaseLogAssertionDto>> GetAllAsync(Guid testCaseLogId);
        Task<TestCaseLogAssertionDto> GetByIdAsync(Guid testCaseLogAssertionId);
        Task BulkCreateAsync(CreateTestCaseLogAssertions command);
        /// <summary>
        /// The caller states the AttachmentSource separately from the command.
        /// </summary>
        Task<TestCaseLogAssertionDto> UploadAsync(CreateTestCaseLogAssertionWithAttachment command, AttachmentSource source);
        Task<IEnumerable<TestCaseLogAssertionDto>> GetByTestCaseLogIds(IEnumerable<Guid> testCaseLogIds);
        Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds);
    }
}
