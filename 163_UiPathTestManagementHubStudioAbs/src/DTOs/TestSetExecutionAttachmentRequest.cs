/*
 * Multipart form for a test set attachment: a string field named as in StudioConstants, plus the
 * file.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestSetExecutionAttachmentRequest
{
    [FromForm(Name = "testSetExecutionAttachmentRequestMessage")]
    public string? TestSetExecutionAttachmentRequestMessage { get; set; }

    [FromForm(Name = "file")]
    public IFormFile? File { get; set; }
}
