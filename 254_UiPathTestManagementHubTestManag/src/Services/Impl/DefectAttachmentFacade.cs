using Microsoft.AspNetCore.StaticFiles;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// What a connector sends along with a defect raised from a test case log: the log's robot logs as
/// text, and its attachments as base64 content.
/// </summary>
public class DefectAttachmentFacade : IDefectAttachmentFacade
{
    private const string DefaultContentType = "application/octet-stream";
    private static readonly FileExtensionContentTypeProvider ContentTypeProvider = new();

    private readonly IRobotLogsService _robotLogsService;
    private readonly IAttachmentService _attachmentService;

    public DefectAttachmentFacade(IRobotLogsService robotLogsService, IAttachmentService attachmentService)
    {
        _robotLogsService = robotLogsService ?? throw new ArgumentNullException(nameof(robotLogsService));
        _attachmentService = attachmentService ?? throw new ArgumentNullException(nameof(attachmentService));
    }

    /// <summary>
    /// One line per robot log, oldest first: time, level, message.
    /// </summary>
    public async Task<string> GetLogs(Guid testCaseLogId)
    {
        var robotLogs = await _robotLogsService.GetRobotLogsByTestCaseLogIdAsync(testCaseLogId);
        return string.Join(Environment.NewLine, robotLogs
            .OrderBy(log => log.TimeStamp)
            .Select(log => $"{log.TimeStamp:O} {log.Level} {log.Message}"));
    }

    public async Task<IEnumerable<AttachmentContentDto>> GetAttachments(Guid testCaseLogId)
    {
        var attachments = await _attachmentService.GetAttachmentsForObjectIdAsync(testCaseLogId, null);
        var contents = new List<AttachmentContentDto>();
        foreach (var attachment in attachments)
        {
            var download = await _attachmentService.GetDownloadStreamForIdAsync(attachment.Id);
            await using var stream = download.Stream;
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory);

            var fileName = download.FileName ?? attachment.FileName;
            contents.Add(new AttachmentContentDto
            {
                FileName = fileName,
                ContentType = ContentTypeProvider.TryGetContentType(fileName ?? string.Empty, out var contentType) ? contentType : DefaultContentType,
                Base64 = Convert.ToBase64String(memory.ToArray())
            });
        }

        return contents;
    }
}
