namespace UiPath.TestManagementHub.Common.Synchronization;

/// <summary>
/// The kinds of named locks that <see cref="ISynchronizerFactory.Create"/> takes; with the
/// instance name they make the lock's scope.
/// </summary>
public enum SynchronizerSchema
{
    Telemetry,
}
