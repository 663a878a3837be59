namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indiciates that the attributed type was explicitly embedded from source (shared code) rather than from metadata.
    /// </summary>
    /// <remarks>
    /// This attribute is valid on any type declaration.
    /// The namespace is *not* configurable but is also not required to be completely pure.
    /// </remarks>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
