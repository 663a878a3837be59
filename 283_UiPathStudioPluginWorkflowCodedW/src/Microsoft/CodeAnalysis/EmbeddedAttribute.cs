/*
 * Marker attribute with only a parameterless constructor and no state.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed partial class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute() { 

        }
    }
}
