namespace UiPath.OutOfProcessUi.Common.Interface
{
    public interface IProcessControl
    {
        void InitializeProcess(string[] nugetPaths, int studioProcessId);
        void Shutdown();
    }
}
