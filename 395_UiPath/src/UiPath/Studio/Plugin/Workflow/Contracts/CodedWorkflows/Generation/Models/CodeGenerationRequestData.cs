namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
/// <summary>
/// Every context field is plain text rather than structured data, and any of them may be null.
/// CodeCompletionType is a free string, not the CodeGenerationRequestSource enum. UseRefinedGoal
/// stays false unless a caller sets it.
/// </summary>
public class CodeGenerationRequestData
{
    /// <summary>
    /// Gets or sets the type definitions.
    /// </summary>
    public string? TypeDefinitions { get; set; }

    /// <summary>
    /// Gets or sets the variable defined outside the method.
    /// </summary>
    public string? Variables { get; set; }

    /// <summary>
    /// Gets or sets the prompt.
    /// </summary>
    public string? UserRequest { get; set; }

    /// <summary>
    /// Gets or sets the method name.
    /// </summary>
    public string? MethodName { get; set; }

    /// <summary>
    /// Gets or sets the class name.
    /// </summary>
    public string? ClassName { get; set; }

    /// <summary>
    /// Gets or sets the discovered objects.
    /// </summary>
    public string? Objects { get; set; }

    /// <summary>
    /// Gets or sets the code completion type.
    /// </summary>
    public string? CodeCompletionType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use the refined goal.
    /// </summary>
    public bool UseRefinedGoal { get; set; } = false;
}
