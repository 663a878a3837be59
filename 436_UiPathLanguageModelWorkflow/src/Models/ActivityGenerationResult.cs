/*
 * Bundles a generated workflow activity with its process name, the namespaces it needs imported,
 * any errors and, optionally, the variables created along the way.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Models;

public class ActivityGenerationResult
{
    /// <summary>
    /// newVariables defaults to null, so NewVariables stays null unless a caller supplies it.
    /// </summary>
    internal ActivityGenerationResult(Activity activity, string processName, List<string> namespacesToImport, List<string> errors, IDictionary<string, Type> newVariables = null)
    {
        Activity = activity;
        ProcessName = processName;
        NamespacesToImport = namespacesToImport;
        Errors = errors;
        NewVariables = newVariables;
    }

    public Activity Activity { get; set; }
    public List<string> NamespacesToImport { get; set; }
    public List<string> Errors { get; private set; }
    public string ProcessName { get; private set; }
    public IDictionary<string, Type> NewVariables { get; set; }
}
