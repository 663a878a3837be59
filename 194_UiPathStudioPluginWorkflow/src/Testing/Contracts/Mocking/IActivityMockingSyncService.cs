namespace UiPath.Studio.Plugin.Workflow.Testing.Contracts.Mocking
{
    /// <summary>
    /// The testing plug-in's mock file service, as the designer asks it whether the open file is a
    /// mock.
    /// </summary>
    public interface IActivityMockingSyncService
    {
        bool IsMock(string filePath);
    }
}
