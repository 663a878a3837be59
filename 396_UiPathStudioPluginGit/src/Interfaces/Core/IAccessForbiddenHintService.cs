/*
 * Asks for a hint string for a URL, credentials and remote operation.
 */
using System.Net;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IAccessForbiddenHintService
	{
		string TryGetHint(string url, NetworkCredential credentials, RemoteOperation operation);
	}
}
