namespace System.Runtime.CompilerServices
{
    internal sealed partial class NullableAttribute
    {
        /// <summary>One flag per type in the annotated type's signature: 0 oblivious, 1 not null, 2 nullable.</summary>
        public readonly byte[] NullableFlags;
    }

    internal sealed partial class NullableContextAttribute
    {
        /// <summary>The default flag of the types in the annotated member.</summary>
        public readonly byte Flag;
    }
}
