/*
 * Tag list for a test set attachment; it may be null.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestSetExecutionAttachmentRequestMessage
{
    public IEnumerable<string>? Tags { get; set; }
}
