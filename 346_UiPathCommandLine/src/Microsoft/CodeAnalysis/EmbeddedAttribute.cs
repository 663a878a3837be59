/*
 * Declares an internal sealed marker attribute, hidden from editors and excluded from coverage.
 */
namespace Microsoft.CodeAnalysis;

[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class EmbeddedAttribute : global::System.Attribute
{
}
