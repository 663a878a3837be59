/*
 * Declares one factory call that returns a new authentication session.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IAuthenticationService
	{
		IAuthenticationSession CreateSession();
	}
}
