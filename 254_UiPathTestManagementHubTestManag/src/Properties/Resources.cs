namespace UiPath.TestManagementHub.TestManagement;

/// <summary>
/// Texts of the test case log artifacts: the headers and result words of the assertions table.
/// </summary>
internal static class Resources
{
    internal static string AssertionResult => "Result";

    internal static string AssertionName => "Name";

    internal static string AssertionMessage => "Message";

    internal static string AssertionPassed => "Passed";

    internal static string AssertionFailed => "Failed";
}
