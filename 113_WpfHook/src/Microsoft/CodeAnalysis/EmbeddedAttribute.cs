/*
 * Declares an empty marker attribute, allowed once per method, type, module or delegate, and not
 * inherited by derived types.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Module | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
