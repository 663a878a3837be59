/*
 * License data read from the JSON in a token's "license" claim, with names mapped by the
 * JsonProperty attributes. SecurityHelper then overwrites Activation and Version with values from
 * the token header.
 */
using Newtonsoft.Json;

namespace UiPath.Licensing.Library.Core.Models
{
	[System.Serializable]
	public class LicenseInfo
	{
		[JsonProperty(PropertyName = "email")]
		public string Email { get; set; }

		[JsonProperty(PropertyName = "licenseModel")]
		public string LicenseModel { get; set; }

		[JsonProperty(PropertyName = "licensingModelData")]
		public LicensingModelData LicensingModelData { get; set; }

		[JsonProperty(PropertyName = "activation")]
		public long Activation { get; set; }

		[JsonProperty(PropertyName = "version")]
		public string Version { get; set; }

		[JsonProperty(PropertyName = "activationCode")]
		public string ActivationCode { get; set; }

		/// <summary>
		/// Dates stay as the raw long values from the JSON, and nothing in this class converts
		/// them.
		/// </summary>
		[JsonProperty(PropertyName = "startDate")]
		public long StartDate { get; set; }

		[JsonProperty(PropertyName = "endDate")]
		public long EndDate { get; set; }

		[JsonProperty(PropertyName = "activationId")]
		public string ActivationId { get; set; }

		[JsonProperty(PropertyName = "licenseCode")]
		public string LicenseCode { get; set; }

		[JsonProperty(PropertyName = "licenseStatus")]
		public string LicenseStatus { get; set; }

		[JsonProperty(PropertyName = "checkIntervalOnline")]
		public string CheckIntervalOnline { get; set; }

		[JsonProperty(PropertyName = "checkIntervalOffline")]
		public string CheckIntervalOffline { get; set; }

		[JsonProperty(PropertyName = "lastCheckDate")]
		public long LastCheckDate { get; set; }

		[JsonProperty(PropertyName = "nextCheckDate")]
		public long NextCheckDate { get; set; }

		[JsonProperty(PropertyName = "offlineActivation")]
		public bool OfflineActivation { get; set; }

		/// <summary>
		/// The payload is JSON held as a string inside the license JSON. Payload parses it when
		/// read.
		/// </summary>
		[JsonProperty(PropertyName = "payload")]
		public string RawPayload { get; set; }

		/// <summary>
		/// Deserializes RawPayload again on every access and returns a new object each time.
		/// JsonIgnore keeps it out of serialization, and a null RawPayload makes JsonConvert throw.
		/// </summary>
		[JsonIgnore]
		public LicensePayload Payload => JsonConvert.DeserializeObject<LicensePayload>(RawPayload);

		[JsonProperty(PropertyName = "bundleCode")]
		public string BundleCode { get; set; }

		[JsonProperty(PropertyName = "subscriptionCode")]
		public string SubscriptionCode { get; set; }

		[JsonProperty(PropertyName = "gracePeriod")]
		public long GracePeriod { get; set; }

		[JsonProperty(PropertyName = "versionControl")]
		public string VersionControl { get; set; }

		/// <summary>
		/// Null when the JSON has no airGapped value. During validation SecurityHelper reads this
		/// flag separately, as text.
		/// </summary>
		[JsonProperty(PropertyName = "airGapped")]
		public bool? AirGapped { get; set; }
	}
}
