/*
 * Fallback error category and message, which TestCaseLogErrorDto.GetDefaultTestCaseLogError puts
 * into its default error entries.
 */
namespace UiPath.TestManagementHub.Reporting.Abstractions;

public static class Constants
{
    public const string UnknownErrorCategory = "Unknown Error";
    public const string UnknownErrorMessage = "Unknown error";
}
