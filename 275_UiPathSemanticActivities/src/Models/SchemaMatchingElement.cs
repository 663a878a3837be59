/*
 * One source-to-target pair with a score that defaults to 1. Either side may be null, in which
 * case its identifier property, and the debugger display, read null.
 */
using System.Diagnostics;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

[DebuggerDisplay(
    "Source={SourceIdentifier}, Target={TargetIdentifier}, Score={Score}")]
internal class SchemaMatchingElement
{
    public string? SourceIdentifier => SourceElement?.GetIdentifier();
    public string? TargetIdentifier => TargetElement?.GetIdentifier();
    
    public ISchemaElement? SourceElement { get; set; }

    public ISchemaElement? TargetElement { get; set; }
  
    public double Score { get; set; } = 1;
}
