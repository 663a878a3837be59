/*
 * Holds the request sent for activity generation and the result returned for it, which carries
 * either an action list or an error message; each step maps its action name to a selection
 * activity type.
 */
using UiPath.Semantic.Activities.Contracts.Models;

namespace UiPath.Semantic.Activities.Contracts.Wingman;

using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.UIAutomationNext.Enums;

public class PromptToActivitiesRequest
{
    public string? Url { get; set; }
    public string? PageTitle { get; set; }
    public string Prompt { get; set; }
    public DOMElement[] Dom { get; set; }
    public string[] InputVariables { get; set; }
    public string[] OutputVariables { get; set; }
}

public class PromptToActivitiesResult
{
    public static PromptToActivitiesResult Error(string message) => new() { ErrorMessage = message };

    /// <summary>
    /// Error results leave Actions null, while Empty has an empty array and no message.
    /// </summary>
    public static PromptToActivitiesResult Empty = new() { Actions = Array.Empty<StepAction>() };

    public record StepAction (string Description, string ActionName, int ElementId, string? Value, string? Variable, string? VariableDefaultValue)
    {
        /// <summary>
        /// Set once when the record is constructed; any unlisted name, e.g. "hover", maps to
        /// Unknown.
        /// </summary>
        public SelectionActivityType ActivityType = ActionName switch {
            "click" => SelectionActivityType.Click,
            "type_into" => SelectionActivityType.Type,
            "select" => SelectionActivityType.SetValue,
            "get_text" => SelectionActivityType.GetText,

            _ => SelectionActivityType.Unknown
        };
    }
    
    public StepAction[]? Actions { get; set; }
    public string? ErrorMessage { get; set; }
}
