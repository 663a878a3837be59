using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

/// <summary>
/// As a record, equality compares the sequence properties by reference, not by content, so two
/// instances holding separate but equal lists never compare equal. Any member may be null.
/// </summary>
public record CodeGenerationChanges
{
    /// <summary>
    /// Gets the generated code.
    /// </summary>
    public string? GeneratedCode { get; set; }

    /// <summary>
    /// Gets the raw AI output.
    /// </summary>
    public string? RawCode { get; set; }

    /// <summary>
    /// Gets the generated classes.
    /// </summary>
    public IEnumerable<MemberDeclarationSyntax>? AdditionalClasses { get; set; }

    /// <summary>
    /// Gets the generated members.
    /// </summary>
    public IEnumerable<MemberDeclarationSyntax>? AdditionalMembers { get; set; }

    /// <summary>
    /// Gets the generated using directives.
    /// </summary>
    public IEnumerable<UsingDirectiveSyntax>? AdditionalUsingDirectives { get; set; }
}
