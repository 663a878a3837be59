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
    TestCaseGeneration,

    /// <summary>
    /// Generate code for the variables panel's prompt, or refine what it generated.
    /// </summary>
    VariablesPanel,

    VariablesPanelRefine,

    /// <summary>
    /// Generate code for the comment at the cursor, from the editor's light bulb.
    /// </summary>
    Lightbulb,

    /// <summary>
    /// Generate code from an editor action over the method or type at the cursor.
    /// </summary>
    Action
}
