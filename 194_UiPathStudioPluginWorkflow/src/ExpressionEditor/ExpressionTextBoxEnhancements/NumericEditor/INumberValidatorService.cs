/*
 * Checks numeric text in two ways: a quick test that only valid symbols appear, and full
 * validation that yields valid, overflow or invalid format.
 */
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    public interface INumberValidatorService
    {
        bool ContainsOnlyValidSymbols(string text);

        NumberValidationResult Validate(string text);
    }

    public enum NumberValidationResult
    {
        Valid,
        Overflow,
        InvalidFormat
    }
}
