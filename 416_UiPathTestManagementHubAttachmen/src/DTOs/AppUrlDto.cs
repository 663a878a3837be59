/*
 * Wraps a single string property, Base64, with no JSON attribute.
 */
namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class AppUrlDto
{
    public string Base64 { get; set; }
}
