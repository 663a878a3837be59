/*
 * Base third-party usage marker, allowed on any target and repeatable, with an optional
 * description defaulting to null.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public class ThirdPartyUsageAttribute : Attribute
{
    public ThirdPartyUsageAttribute(string description = null)
    {
        Description = description;
    }

    public string Description { get; }
}
