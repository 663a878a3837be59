/*
 * Attribute class names built from nameof plus a suffix, e.g. AutopilotHint gives
 * "AutopilotHintAttribute".
 */
namespace UiPath.LanguageModel.Workflow.TypeDefinitions;

public static class ActivitiesAttributes
{
    public const string AutopilotHint = nameof(AutopilotHint) + "Attribute";
    public const string AutopilotIgnored = nameof(AutopilotIgnored) + "Attribute";
    public const string AutopilotCustomInit = nameof(AutopilotCustomInit) + "Attribute";
}
