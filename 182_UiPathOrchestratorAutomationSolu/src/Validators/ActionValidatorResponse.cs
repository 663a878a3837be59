/*
 * Outcome of an action validation: a success flag plus a list of localizable error messages.
 */
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.AutomationSolutions.Validators;

public class ActionValidatorResponse
{
    public bool Success { get; set; }

    public List<LocalizableMessage> Errors { get; set; } = new List<LocalizableMessage>();
    /// <summary>
    /// Returns this same instance so that calls can be chained. It does not change Success.
    /// </summary>
    public ActionValidatorResponse AddError(LocalizableMessage error)
    {
        Errors.Add(error);

        return this;
    }
}
