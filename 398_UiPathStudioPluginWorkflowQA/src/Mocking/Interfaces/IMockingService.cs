/*
 * Base mocking contract: reports whether mocking is currently possible.
 */
namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    public interface IMockingService
    {
        bool CanMock();
    }
}
