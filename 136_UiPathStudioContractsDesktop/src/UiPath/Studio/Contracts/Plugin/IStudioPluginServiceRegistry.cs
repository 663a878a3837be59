using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Contracts.Plugin
{
    /// <summary>
    /// Registers a plug-in's services for the profile the studio runs with.
    /// </summary>
    public interface IStudioPluginServiceRegistry
    {
        /// <summary>False when the plug-in does not load for the profile.</summary>
        bool Register(IServiceLocator serviceLocator, IProfile profile);
    }
}
