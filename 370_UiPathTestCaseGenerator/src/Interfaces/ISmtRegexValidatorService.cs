/*
 * Declares a single check of whether a regex string is valid.
 */
namespace UiPath.TestCaseGenerator.Interfaces
{
    public interface ISmtRegexValidatorService
    {
        bool IsValidRegex(string regex);
    }
}
