namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;

/// <summary>
/// Visit takes no argument; the node to walk is given when the visitor is created.
/// </summary>
public interface ISyntaxVisitor
{
    /// <summary>
    /// Visites a node and postprocesses it
    /// If a visitor has internal state,
    /// Only one visit can be performed at a time
    /// </summary>
    void Visit();
}
