/*
 * Attribute carrying byte flags for nullable reference type annotations; one per target and not
 * inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
    AttributeTargets.Class |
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
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte is stored as a one-element array, so readers only handle NullableFlags as
        /// an array.
        /// </summary>
        public NullableAttribute(byte flag)
            => NullableFlags = new byte[] { flag };

        /// <summary>
        /// The given array reference is stored directly.
        /// </summary>
        public NullableAttribute(byte[] flags)
            => this.NullableFlags = flags;
    }
}
