/*
 * Shared constants: a limit on request body size and the names of form fields.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.Constants;

public static class StudioConstants
{
    public const int MaxRequestBody = 100000000;
    public const string AssertResultRequestMessage = "assertResultMsgReq";
    /// <summary>
    /// Both attachment names match the FromForm names on the attachment request DTOs, so changing
    /// one means changing the other.
    /// </summary>
    public const string TestSetExecutionAttachmentRequestMessage = "testSetExecutionAttachmentRequestMessage";
    public const string TestCaseExecutionAttachmentRequestMessage = "testCaseExecutionAttachmentRequestMessage";
}
