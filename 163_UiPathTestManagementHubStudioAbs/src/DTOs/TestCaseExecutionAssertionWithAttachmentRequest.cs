/*
 * Assertion request that also binds an uploaded file from the form field named file.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionAssertionWithAttachmentRequest : TestCaseExecutionAssertionRequest
{
    [FromForm(Name = "file")]
    public IFormFile? File { get; set; }
}
