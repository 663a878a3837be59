namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// The code marks interfaces, enums and records as excluded from coverage, which the .NET Framework's attribute
/// does not allow (it is only for classes, structs and members there); this one takes every target.
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = false)]
internal sealed class ExcludeFromCodeCoverageAttribute : Attribute
{
}
