using UiPath.Service.Api.Properties;

namespace UiPath.Models.Service
{
	/// <summary>
	/// Whitespace-only values count as missing, so such a key or URL fails IsValid and makes
	/// Validate throw.
	/// </summary>
	public class ConnectionInfoLicenceKey : IConnectionInfo
	{
		public string LicenceKey { get; }
		public string ServerUrl { get; }

		public ConnectionInfoLicenceKey(string licenceKey, string serverUrl)
		{
			LicenceKey = licenceKey;
			ServerUrl = serverUrl;
		}

		public bool IsValid()
			=> !string.IsNullOrWhiteSpace(LicenceKey) && !string.IsNullOrWhiteSpace(ServerUrl);
		public void Validate()
		{
			if (!IsValid())
				throw new System.InvalidOperationException(Resources.OrchestratorAndKeyRequired);
		}

		public string BaseServiceUrl { get; set; }

		/// <summary>
		/// A licence key connection has no client secret or pre-issued token: it is the same only
		/// when neither is given, the key is equal (ordinal) and the URL is equal ignoring case and
		/// a trailing slash.
		/// </summary>
		public bool IsTheSameAs(string orchestratorUrl, string machineKey, string clientSecret, string preIssuedMachineAccessToken)
		{
			if (!string.IsNullOrEmpty(clientSecret) || !string.IsNullOrEmpty(preIssuedMachineAccessToken) || LicenceKey != machineKey)
				return false;
			return string.Equals(ServerUrl?.TrimEnd('/'), orchestratorUrl?.TrimEnd('/'), System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
