using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Specifies that this type is defined in source code directly within a project.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : Attribute { }
}
