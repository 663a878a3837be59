namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
public class IntroducedInAttribute : Attribute
{
    /// <summary>
    /// No version given: the member counts as in every version, as one without the attribute.
    /// </summary>
    public IntroducedInAttribute()
    {
    }

    public IntroducedInAttribute(string version)
    {
        // Parsed the same way as DeprecatedIn, so "2.3" or "2.3.1" works and "2" throws.
        this.Version = new System.Version(version);
    }

    public Version Version { get; }
}
