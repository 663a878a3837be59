/*
 * Declares two attributes under System.Runtime.CompilerServices, with warnings suppressed around
 * them: one carries a byte array of flags and the other a single byte flag.
 */
#pragma warning disable
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte a)
        {
            // A single byte is wrapped into a one-element array, so an argument of 1 becomes { 1
            // }.
            NullableFlags = new byte[]
            {
                a
            };
        }
        public NullableAttribute(byte[] a)
        {
            // The given array is assigned as it is, with no copy made.
            NullableFlags = a;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }
}

#pragma warning restore
