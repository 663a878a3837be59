namespace UiPath.Studio.ObjectBrowser.Platform.Interfaces
{
    /// <summary>
    /// Workflow-domain side of the file system bridge, as the shell's proxy calls it back.
    /// </summary>
    public interface IPlatformFileSystemProxyClient
    {
        void SetEnabled(bool isEnabled);
    }
}
