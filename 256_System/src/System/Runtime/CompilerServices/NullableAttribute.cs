/*
 * Carries nullability information for a symbol as a byte array. The single-byte constructor wraps
 * its value in a new one-element array, while the array constructor stores the caller's array
 * reference as given, so later changes to that array show through NullableFlags.
 */
#nullable enable

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// See https://github.com/dotnet/roslyn/blob/main/docs/features/nullable-metadata.md.
    /// It is used instead of <see cref="IsNullableAnalysisEnabledAttribute"/> and <see cref="IsNullableAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the one byte in a fresh array, so callers of NullableFlags read an array here just
        /// as for the other constructor.
        /// </summary>
        public NullableAttribute(byte nullabilityFlags) => NullableFlags = new byte[] { nullabilityFlags };

        public NullableAttribute(byte[] nullabilityFlags) => NullableFlags = nullabilityFlags;

        public readonly byte[] NullableFlags;
    }
}
