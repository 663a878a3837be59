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
	}
}
