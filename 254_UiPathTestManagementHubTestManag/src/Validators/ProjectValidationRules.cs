/*
 * Holds the regex constant for project prefixes.
 */
namespace UiPath.TestManagementHub.TestManagement.Validators;

public static class ProjectValidationRules
{
    /// <summary>
    /// Anchored at both ends, so "AB12" matches, while "ab" and an empty string do not.
    /// </summary>
    public const string ProjectPrefixRegexRule = "^[A-Z0-9]+$";
}
