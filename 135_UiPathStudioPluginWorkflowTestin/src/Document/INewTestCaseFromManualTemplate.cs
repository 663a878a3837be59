using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Testing.Contracts.Document;

/// <summary>
/// The template of a coded test case made from a manual test case: it writes the manual test's
/// steps into the new file.
/// </summary>
public interface INewTestCaseFromManualTemplate
{
    /// <summary>The manual test case's steps, in order; null for none.</summary>
    IEnumerable<string> Steps { get; set; }
}
