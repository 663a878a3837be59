/*
 * Assertion command that also carries a file: its name, its size and the open content stream.
 */
using System.IO;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestCaseExecutionAssertionWithAttachment : CreateTestCaseExecutionAssertion
{
    public string? FileName { get; set; }
    public long FileSize { get; set; }
    public Stream? Stream { get; set; }
}
