/*
 * Multipart form for a test case attachment: a string field named as in StudioConstants, plus the
 * file.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionAttachmentRequest
{
    [FromForm(Name = "testCaseExecutionAttachmentRequestMessage")]
    public string? TestCaseExecutionAttachmentRequestMessage { get; set; }

    [FromForm(Name = "file")]
    public IFormFile? File { get; set; }
}
