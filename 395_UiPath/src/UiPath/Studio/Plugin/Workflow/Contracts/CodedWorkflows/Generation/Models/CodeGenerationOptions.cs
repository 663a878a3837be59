namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

/// <summary>
/// Options related to code generation.
/// </summary>
public record CodeGenerationOptions
{
    /// <summary>
    /// Gets or sets the prompt.
    /// </summary>
    public string? PromptText { get; set; }

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    public string? FilePath { get; set; }

    /// <summary>
    /// Gets or sets the line which is the source of the request.
    /// </summary>
    public int Line { get; set; }

    /// <summary>
    /// Gets or sets the offset inside the specified line.
    /// </summary>
    public int Offset { get; set; }

    /// <summary>
    /// Gets or sets the source of the request.
    /// </summary>
    public CodeGenerationRequestSource Source { get; set; }
}
