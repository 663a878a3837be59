namespace UiPath.TestManagementHub.Common.Security.DataProtection;

using System;

/// <summary>
/// Deprecated. Do not use anymore.
/// </summary>
[Obsolete("Deprecated")]
public interface ILegacyDataProtector
{
    /// <summary>
    /// Kept only so that values protected the old way can still be read.
    /// </summary>
    string UnprotectPassword(string purpose, string protectedPassword);
}
