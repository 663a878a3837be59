/*
 * Carries what FetchTestCaseExecutionAttachmentHandler needs for one attachment: the target test
 * case log, the Orchestrator attachment id and folder keys for downloading it, and the file
 * metadata stored with it.
 */
using System;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices
{
    public class FetchTestCaseExecutionAttachmentArgs
    {
        public Guid TestCaseLogId { get; set; }
        public long AttachmentId { get; set; }
        public string FileName { get; set; } = null!;
        public string MimeType { get; set; } = null!;
        public DateTime CreationTime { get; set; }
        public string[] Tags { get; set; } = null!;
        public FolderKeysDto FolderKeys { get; set; } = null!;
    }
}
