namespace UiPath.Studio.Project.Client.Ipc.Interfaces
{
    /// <summary>
    /// What the project process may call back on the shell's container that started it.
    /// </summary>
    public interface IProcessCallback
    {
    }
}
