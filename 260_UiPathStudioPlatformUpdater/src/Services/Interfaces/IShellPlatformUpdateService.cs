using System;

namespace UiPath.Studio.Platform.Updater.Services.Interfaces;

/// <summary>
/// Defines behavior for updating default package caches
/// </summary>
internal interface IShellPlatformUpdateService : IDisposable
{
    void TriggerUpdate();
    /// <summary>
    /// A null getter or null result falls back to the default interval, and zero disables updates.
    /// </summary>
    Func<int?> GetGovernedUpdateInterval { get; set; }
}
