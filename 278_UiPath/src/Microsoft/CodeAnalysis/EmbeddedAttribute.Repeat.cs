/*
 * Declares an internal, sealed attribute type that has only a parameterless constructor.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}
