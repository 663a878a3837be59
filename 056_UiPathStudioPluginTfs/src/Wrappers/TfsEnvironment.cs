/*
 * Supplies the client settings directory and the registry key paths under which Visual Studio 16.0
 * lists known Team Foundation instances.
 */
using Microsoft.TeamFoundation.Client;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    public class TfsEnvironment : ITfsEnvironment
    {
        public const string ServerListKey = @"Software\Microsoft\VisualStudio\16.0\TeamFoundation\Instances";
        public const string ServerListRoot = @"Software\Microsoft\VisualStudio";
        public string ClientSettingsDirectory => TfsConnection.ClientSettingsDirectory;
    }
}
