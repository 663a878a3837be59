using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Compiler marker attribute for types embedded in this assembly.
    /// </summary>
    internal sealed partial class EmbeddedAttribute : Attribute
    {
    }
}
