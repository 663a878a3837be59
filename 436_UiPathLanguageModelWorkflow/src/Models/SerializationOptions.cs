/*
 * Settings for the serialization path, each with a default. They cover validation aborts,
 * expression conversion, trigger insertion, the project file path, default packages and
 * namespaces, null skipping, activity ids and truncation.
 */
using System.Activities;
using System.Collections.Generic;
using static UiPath.LanguageModel.Workflow.Utils.DeserializerUtils;

namespace UiPath.LanguageModel.Workflow.Models;

public class SerializationOptions
{
    public bool AbortOnInvalidWorkflow { get; set; } = true;
    public bool SimulateModelOutput { get; set; } = false;
    public bool AbortOnUnsupportedTypes { get; set; } = false;
    public bool ReplaceWriteLine { get; set; } = true;
    public bool EnhanceSystemActivities { get; set; } = true;
    public bool ConvertVBExpressions { get; set; } = true;
    public bool AutoAddTrigger { get; set; }
    /// <summary>
    /// DefaultTrigger is null unless set, and AutoAddTrigger is off by default.
    /// </summary>
    public Activity DefaultTrigger { get; set; }
    public string ProjectJsonPath { get; set; }
    public IEnumerable<string> DefaultPackages { get; set; } = new List<string>();
    public IEnumerable<string> DefaultNamespaces { get; set; } = new List<string>();
    public string ProcessName { get; set; }
    public IEnumerable<string> UnusedNamespaces { get; set; } = new List<string>();
    public bool SkipNull { get; set; } = true;
    public bool IncludeActivityIds { get; set; }
    public bool Truncate { get; set; }
    /// <summary>
    /// TruncateLength defaults to 0 and Truncate to false, and TruncateIgnoredIds starts empty.
    /// </summary>
    public int TruncateLength { get; set; }
    public IEnumerable<string> TruncateIgnoredIds { get; set; } = new List<string>();
}
