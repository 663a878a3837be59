/*
 * Records the version a class or property was deprecated in; System.Version parses the string, so
 * malformed text throws.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
public class DeprecatedInAttribute : Attribute
{
    public DeprecatedInAttribute(string version)
    {
        this.Version = new System.Version(version);
    }

    public Version Version { get; }
}
