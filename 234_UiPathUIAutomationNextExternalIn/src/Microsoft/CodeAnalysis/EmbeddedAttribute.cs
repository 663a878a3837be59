/*
 * Declares an empty, sealed internal marker attribute, with warnings suppressed.
 */
#pragma warning disable

using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
