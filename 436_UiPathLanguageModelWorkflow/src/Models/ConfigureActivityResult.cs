/*
 * Reports the result of configuring an activity: the resulting activity, a WasReplaced flag, the
 * errors and any newly created variables, all fixed at construction.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Models;

public class ConfigureActivityResult
{
    public ConfigureActivityResult(Activity activity, bool wasReplaced, IEnumerable<string> errors, IDictionary<string, Type> newVariables)
    {
        Activity = activity;
        Errors = errors;
        NewVariables = newVariables;
        WasReplaced = wasReplaced;
    }

    public Activity Activity { get; private set; }
    public bool WasReplaced { get; private set; }
    public IEnumerable<string> Errors { get; private set; }
    public IDictionary<string, Type> NewVariables { get; private set; }
}
