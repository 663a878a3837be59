namespace UiPath.Studio.Core.Plugins
{
    /// <summary>
    /// The load contexts the studio loads its plug-ins into; the host hands it to the plug-ins.
    /// </summary>
    public interface IPluginLoadContextManager
    {
    }
}
