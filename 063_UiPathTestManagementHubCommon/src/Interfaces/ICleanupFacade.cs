namespace UiPath.TestManagementHub.Common.Interfaces;

public interface ICleanupFacade
{
    Task CleanupAsync();
}

/// <summary>
/// The cleanup of one kind of entity, registered under the facade's own type.
/// </summary>
public interface ICleanupFacade<T> : ICleanupFacade
{
}
