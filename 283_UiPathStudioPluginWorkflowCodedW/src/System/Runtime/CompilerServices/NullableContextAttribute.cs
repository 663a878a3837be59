/*
 * Attribute holding one nullability flag for a class, struct, method, interface or delegate; one
 * per target and not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Struct |
    AttributeTargets.Method |
    AttributeTargets.Interface |
    AttributeTargets.Delegate,
    AllowMultiple = false,
    Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
            => Flag = flag;
    }
}
