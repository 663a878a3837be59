/*
 * Exposes two folder paths: the plugin data folder and the SSH authentication folder.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IGitPathConstants
	{
		string PluginDataFolder { get; }
		string SshAuthFolder { get; }
	}
}
