/*
 * Attribute that holds one nullable-context byte, assigned to Flag by its constructor. It can be
 * applied to classes, structs, methods, interfaces and delegates.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Struct |
                    AttributeTargets.Method |
                    AttributeTargets.Interface |
                    AttributeTargets.Delegate,
                    AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte flag) { Flag = flag; }
    }
}
