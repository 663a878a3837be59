/*
 * Declares an empty, sealed attribute class with only a parameterless constructor.
 */
#pragma warning disable
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
        public EmbeddedAttribute() { }
    }
}
#pragma warning restore
