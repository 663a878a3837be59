using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>Indicates the default nullable annotation for the members of a type or method.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default nullable annotation applied to members without their own.
        /// </summary>
        public readonly byte Flag;

        /// <summary>Creates a <see cref="NullableContextAttribute"/> attribute instance. </summary>
        /// <param name="a">The default nullable annotation flag.</param>
        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }

    /// <summary>Represents a series of nullable reference type annotations for a source construct.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property |
         AttributeTargets.Field | AttributeTargets.Event |
         AttributeTargets.Parameter | AttributeTargets.ReturnValue |
         AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>The set of nullable reference type annotations.</summary>
        public readonly byte[] NullableFlags;

        /// <summary>Creates a <see cref="NullableAttribute"/> attribute instance with a single annotation.</summary>
        /// <param name="a">The nullable annotation flag.</param>
        public NullableAttribute(byte a)
        {
            // A single flag applies to the whole type.
            NullableFlags = new byte[] { a };
        }

        /// <summary>Creates a <see cref="NullableAttribute"/> attribute instance.</summary>
        /// <param name="a">The nullable annotation flags.</param>
        public NullableAttribute(byte[] a)
        {
            // One flag per part of a constructed type, in order; the array is kept as given.
            NullableFlags = a;
        }
    }
}
