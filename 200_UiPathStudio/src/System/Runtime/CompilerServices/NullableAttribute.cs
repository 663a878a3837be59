/*
 * Attribute that records nullable reference annotations as bytes. The single-byte constructor
 * wraps its flag in a one-element array; the array constructor stores the given array.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Property |
                    AttributeTargets.Field |
                    AttributeTargets.Event |
                    AttributeTargets.Parameter |
                    AttributeTargets.ReturnValue |
                    AttributeTargets.GenericParameter,
                    AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public NullableAttribute(byte flag) { NullableFlags = new byte[] { flag }; }

        public NullableAttribute(byte[] flags) { NullableFlags = flags; }
    }
}
