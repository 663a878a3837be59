namespace UiPath.TestManagementHub.Common.Extensions;

using System;
using System.Diagnostics.CodeAnalysis;

public static class GuidExtensions
{
    /// <summary>
    /// Returns true for null or Guid.Empty; when false, the compiler treats guid as non-null so
    /// guid.Value needs no further check.
    /// </summary>
    public static bool IsNullOrEmpty([NotNullWhen(false)] this Guid? guid) => guid is not { } || guid.Value == Guid.Empty;

    /// <summary>
    /// The same check for a Guid that cannot be null: true for Guid.Empty.
    /// </summary>
    public static bool IsNullOrEmpty(this Guid guid) => guid == Guid.Empty;
}
