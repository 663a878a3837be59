/*
 * Each value comes from nameof, so it always equals the constant's name, e.g. Handler gives
 * "Handler"; renaming a constant changes the text it matches.
 */
namespace UiPath.LanguageModel.Workflow.TypeDefinitions;
/// <summary>
/// Names of public properties of UiPath activities
/// </summary>
public static class ActivitiesProperties
{
    public const string ConnectionId = nameof(ConnectionId);
    public const string ResultType = nameof(ResultType);
    public const string Id = nameof(Id);
    public const string ContinueOnError = nameof(ContinueOnError);
    public const string DisplayName = nameof(DisplayName);
    public const string Handler = nameof(Handler);
}
