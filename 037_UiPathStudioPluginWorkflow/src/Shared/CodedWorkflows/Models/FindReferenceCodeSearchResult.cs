namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

/// <summary>A place in a code file that a find (references, implementations) found: file, line text, one-based line and column.</summary>
public class FindReferenceCodeSearchResult
{
    public FindReferenceCodeSearchResult(string filePath, string text, int line, int column)
    {
        FilePath = filePath;
        Text = text;
        Line = line;
        Column = column;
    }

    public string FilePath { get; }

    public string Text { get; }

    public int Line { get; }

    public int Column { get; }
}
