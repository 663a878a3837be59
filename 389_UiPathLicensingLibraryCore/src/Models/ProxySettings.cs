/*
 * Proxy address and optional credentials handed to IHttpClientProvider.
 */
namespace UiPath.Licensing.Library.Core.Models
{
	public class ProxySettings
	{
		public string Url { get; set; }
		public string Port { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }

		/// <summary>
		/// Both values must be non-null; either one alone does not count.
		/// </summary>
		public bool IsExplicit()
		{
			return Url != null && Port != null;
		}

		internal bool HasCredentials()
		{
			return Username != null && Password != null;
		}
	}
}
