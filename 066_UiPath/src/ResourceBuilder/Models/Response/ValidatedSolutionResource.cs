/*
 * Resource key, name and kind, each defaulting to empty, with an optional validation state.
 */
namespace UiPath.ResourceBuilder.Models.Response;

public class ValidatedSolutionResource
{
    public string ResourceKey { get; set; } = string.Empty;
    public string ResourceName { get; set; } = string.Empty;
    public string ResourceKind { get; set; } = string.Empty;
    public ValidationState? ValidationState { get; set; }
}
