/*
 * Supplies the HttpClient for server calls, optionally set up with proxy settings.
 */
using System.Net.Http;
using UiPath.Licensing.Library.Core.Models;

namespace UiPath.Licensing.Library.Core.Utilities
{
	public interface IHttpClientProvider
	{
		HttpClient Client(ProxySettings proxySettings = null);
	}
}
