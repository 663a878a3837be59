/*
 * Adds a file name, size and content Stream to an assertion command.
 */
using System.IO;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogAssertionWithAttachment : CreateTestCaseLogAssertion
{
    public string FileName { get; set; }
    public long FileSize { get; set; }
    public Stream Stream { get; set; }
}
