/*
 * Carries error text from a project run; MarshalByRefObject makes it pass across application
 * domains by reference.
 */
using System;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Models;

public sealed class ProjectRunDescription : MarshalByRefObject
{
    public string ErrorMessage { get; set; }
    
    public string ErrorDetails { get; set; }
}
