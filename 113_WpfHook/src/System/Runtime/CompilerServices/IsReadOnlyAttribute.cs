/*
 * Declares an empty internal marker attribute usable on classes, events and properties.
 */
using System;

namespace System.Runtime.CompilerServices;

[CompilerGenerated]
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Property)]
internal sealed class IsReadOnlyAttribute : Attribute
{
}
