/*
 * Carries a validation outcome as a success flag plus a list of error messages.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Validators;

public class ActionValidatorResponse
{
    public bool Success { get; set; }
    public List<ServiceMessage> Errors { get; set; } = new();

    /// <summary>
    /// Returns this so calls can be chained; Success is not changed.
    /// </summary>
    public ActionValidatorResponse AddError(ServiceMessage error)
    {
        Errors.Add(error);
        return this;
    }
}
