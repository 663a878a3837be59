/*
 * Names the three remote operations that tag authentication and hint handling.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public enum RemoteOperation
	{
		Clone,
		Pull,
		Push
	}
}
