/*
 * Checkout takes a repository string, a local folder and an authentication session, and runs
 * asynchronously.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICloneService
	{
		Task Checkout(string repository, string localFolder, IAuthenticationSession authenticationSession);
	}
}
