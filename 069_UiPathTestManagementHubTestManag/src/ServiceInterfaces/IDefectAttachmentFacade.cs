/*
 * Fetches, for one test case log, its logs as a single string and the contents of its attachments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IDefectAttachmentFacade
{
    Task<string> GetLogs(Guid testCaseLogId);

    Task<IEnumerable<AttachmentContentDto>> GetAttachments(Guid testCaseLogId);
}
