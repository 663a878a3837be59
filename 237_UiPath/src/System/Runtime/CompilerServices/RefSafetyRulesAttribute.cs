using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>Indicates what version of C# ref safety rules were used when compiling a particular module.</summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Version of the ref safety rules used for the module.
        /// </summary>
        public readonly int Version;

        /// <summary>
        /// Stores the given version number unchanged.
        /// </summary>
        public RefSafetyRulesAttribute(int p) =>
            Version = p;
    }
}
