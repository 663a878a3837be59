using System.Collections.Immutable;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>The outcome of compiling generated entity types: the assembly's bytes, or the compiler's errors.</summary>
public sealed class CustomEntityCompilerResult
{
    public bool Success { get; set; }

    public byte[] Bytes { get; set; }

    public ImmutableArray<Diagnostic> CompilationErrors { get; set; } = ImmutableArray<Diagnostic>.Empty;
}
