#if !NET5_0_OR_GREATER

namespace Microsoft.CodeAnalysis;

/// <summary>
/// A shim for https://github.com/dotnet/roslyn/blob/main/src/Dependencies/CodeAnalysis.Analyzers/EmbeddedAttribute.cs
/// </summary>
internal sealed class EmbeddedAttribute : System.Attribute
{
    public EmbeddedAttribute()
    {
    }
}

#endif
