namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    /// <summary>
    /// The TFS source control as its services see it.
    /// </summary>
    public interface ITfsSourceControl
    {
        ITfsSession GetMainSession();
    }
}
