/*
 * Class attribute marking a type deprecated, with the cloud environments that may still use it.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;
using UiPath.TestManagementHub.Common.Enums;

[AttributeUsage(AttributeTargets.Class)]
public class DeprecatedAttribute : Attribute
{
    public DeprecatedAttribute()
    {
        // An empty array rather than null, so readers can enumerate without a check.
        this.AllowedCloudEnvironments = Array.Empty<CloudEnvironment>();
    }

    public DeprecatedAttribute(params CloudEnvironment[] allowedCloudEnvironments)
    {
        this.AllowedCloudEnvironments = allowedCloudEnvironments;
    }
    
    public Enums.CloudEnvironment[] AllowedCloudEnvironments { get; }
}
