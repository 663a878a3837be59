using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
/// <summary>
/// Plan and both usage maps are untyped object dictionaries, so readers must cast their keys and
/// values. Every property may be null, including Code.
/// </summary>
public class CodeGenerationRawResult
{
    /// <summary>
    /// Gets or sets the actual code.
    /// </summary>
    public string? Code { get; set; }

    /// <summary>
    /// Gets or sets the imports.
    /// </summary>
    public List<string>? Imports { get; set; }

    /// <summary>
    /// Gets or sets the plan.
    /// </summary>
    public Dictionary<object, object>? Plan { get; set; }

    /// <summary>
    /// Gets or sets the code usage.
    /// </summary>
    public Dictionary<object, object>? CodeUsage { get; set; }

    /// <summary>
    /// Gets or sets the planning usage.
    /// </summary>
    public Dictionary<object, object>? PlanningUsage { get; set; }
}
