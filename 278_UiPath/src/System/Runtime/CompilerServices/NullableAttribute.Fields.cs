namespace System.Runtime.CompilerServices
{
    internal sealed partial class NullableAttribute
    {
        /// <summary>One nullability flag per part of the type.</summary>
        public readonly byte[] NullableFlags;
    }

    internal sealed partial class NullableContextAttribute
    {
        /// <summary>The default nullability flag of the annotated scope.</summary>
        public readonly byte Flag;
    }
}
