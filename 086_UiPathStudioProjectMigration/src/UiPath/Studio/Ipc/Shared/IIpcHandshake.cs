namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// An endpoint that one process offers another once the two have connected.
    /// </summary>
    public interface IIpcHandshake
    {
    }
}
