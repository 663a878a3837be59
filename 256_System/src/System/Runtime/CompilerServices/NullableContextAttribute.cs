/*
 * Attaches one nullability byte to a class, method, delegate, interface or struct. Unlike
 * NullableAttribute, which keeps an array, this keeps a single value, and AllowMultiple = false
 * permits only one per target.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// See https://github.com/dotnet/roslyn/blob/main/docs/features/nullable-metadata.md.
    /// It is used instead of <see cref="IsNullableAnalysisEnabledAttribute"/> and <see cref="IsNullableAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte nullabilityFlags) => Flag = nullabilityFlags;

        /// <summary>
        /// Holds exactly the byte passed to the constructor, with no checking of its range.
        /// </summary>
        public readonly byte Flag;
    }
}
