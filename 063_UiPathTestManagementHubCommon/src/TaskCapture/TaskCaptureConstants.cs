/*
 * Shared TaskCapture constants: a request body limit, an app title prefix, file extensions, and
 * the name of the JSON entry that holds step details.
 */
using System.Collections.Immutable;

namespace UiPath.TestManagementHub.Common.TaskCapture;

public static class TaskCaptureConstants
{
    public const int MaxRequestBody = 100000000;
    public const string TaskCaptureAppTitle = "TaskCapture for TestCase: ";
    public const string SspExtension = ".ssp";
    /// <summary>
    /// The set is immutable and uses the default string comparer, so lookups are case-sensitive.
    /// </summary>
    public static readonly ImmutableHashSet<string> EmbeddedExtensions = new HashSet<string>
    {
        ".docx",
        ".jpg"
    }.ToImmutableHashSet();
    public const string StepDetailsContainer = "document.json";

}
