/*
 * Tag list for a test case attachment; it may be null.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionAttachmentRequestMessage
{
    public IEnumerable<string>? Tags { get; set; }
}
