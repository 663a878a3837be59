using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

/// <summary>What a find in the code editor found, the word it searched and which find it was.</summary>
public class CodedWorkflowFindAllReferencesEventArgs
{
    public IReadOnlyCollection<FindReferenceCodeSearchResult> Results { get; set; }

    public string Search { get; set; }

    public CodeFindOperation Operation { get; set; }
}

/// <summary>The finds of the code editor whose results go to the results list.</summary>
public enum CodeFindOperation
{
    FindAllReferences,
    FindImplementations,
}
