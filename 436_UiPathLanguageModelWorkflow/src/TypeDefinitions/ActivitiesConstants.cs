/*
 * Each value is the same text as its constant's name but written as a literal, so renaming a
 * constant leaves the matched text unchanged, unlike nameof-based constants.
 */
namespace UiPath.LanguageModel.Workflow.TypeDefinitions;

/// <summary>
/// Partial names of generic classes from UiPath Activities
/// </summary>
public static class ActivitiesConstants
{
    public const string ActivityAction = "ActivityAction";
    public const string ActivityFunc = "ActivityFunc";
    public const string ActivityDelegate = "ActivityDelegate";
    public const string Sequence = "Sequence";
    public const string Activity = "Activity";
    public const string VariableDefinition = "VariableDefinition";
    public const string MailFilterCollection = "MailFilterCollection";
}
