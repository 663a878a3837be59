namespace UiPath.TestManagementHub.Common.Attributes;

using System;

/// <summary>
/// The base of the usage markers; AllowMultiple allows one member to list several consumers.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
public class ThirdPartyUsageAttribute : Attribute
{
}
