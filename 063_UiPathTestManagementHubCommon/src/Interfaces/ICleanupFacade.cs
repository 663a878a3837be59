namespace UiPath.TestManagementHub.Common.Interfaces;

public interface ICleanupFacade
{
    Task CleanupAsync();
}
