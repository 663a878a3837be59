/*
 * Carries whether a conversion succeeded, plus optional converted code and error text.
 */
namespace UiPath.LanguageModel.Workflow.Conversion;


public record ConversionResult(bool Success, string? ConvertedCode, string? Error);
