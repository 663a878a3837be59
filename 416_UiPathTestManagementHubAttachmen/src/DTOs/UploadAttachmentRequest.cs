/*
 * Multipart form request whose FromForm attributes bind the fields "objectType" and "file" to an
 * ObjectType and an IFormFile.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class UploadAttachmentRequest
{
    [FromForm(Name = "objectType")]
    public ObjectType ObjectType { get; set; }

    [FromForm(Name = "file")]
    public IFormFile File { get; set; }
}
