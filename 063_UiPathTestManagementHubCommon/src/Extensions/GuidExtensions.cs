using System;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class GuidExtensions
{
    /// <summary>
    /// True for the empty Guid.
    /// </summary>
    public static bool IsNullOrEmpty(this Guid value) => value == Guid.Empty;

    /// <summary>
    /// True for null or the empty Guid.
    /// </summary>
    public static bool IsNullOrEmpty(this Guid? value) => value is null || value.Value == Guid.Empty;
}
