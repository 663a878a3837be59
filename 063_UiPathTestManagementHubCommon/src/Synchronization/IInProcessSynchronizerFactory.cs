namespace UiPath.TestManagementHub.Common.Synchronization;

/// <summary>
/// A synchronizer factory whose locks hold within this process only.
/// </summary>
public interface IInProcessSynchronizerFactory : ISynchronizerFactory
{
}
