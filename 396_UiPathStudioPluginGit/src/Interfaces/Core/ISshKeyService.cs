/*
 * Loads and saves SSH key-file logins keyed by a URI string.
 */
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ISshKeyService
	{
		ISshKeyFileLogin LoadCredentials(string uri);
		void SaveCredentials(string uri, ISshKeyFileLogin login);
	}
}
