namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

/// <summary>
/// The source of the code generation request.
/// </summary>
public enum CodeGenerationRequestSource
{
    /// <summary>
    /// Generate code based on request at head of method.
    /// </summary>
    ImplementAdornment,

    /// <summary>
    /// Generate code based on request containing the following comments.
    /// </summary>
    CommentAdornment,

    /// <summary>
    /// Generate code using the standalone code generation tool window.
    /// </summary>
    ToolWindow,

    /// <summary>
    /// Generate code using selected text in the standalone code generation tool window.
    /// </summary>
    ToolWindowWithSelectedText,

    /// <summary>
    /// Generate a test case.
    /// </summary>
    TestCaseGeneration
}
