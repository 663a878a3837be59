/*
 * Ids that a license is bound to. SecurityHelper compares the one for the license's model with the
 * caller's dictionary. Null ids are left out when serializing, so only the set ids appear in the
 * JSON.
 */
using Newtonsoft.Json;

namespace UiPath.Licensing.Library.Core.Models
{
	[System.Serializable]
	public class LicensingModelData
	{
		[JsonProperty(PropertyName = "userId", NullValueHandling = NullValueHandling.Ignore)]
		public string UserId { get; set; }

		[JsonProperty(PropertyName = "machineId", NullValueHandling = NullValueHandling.Ignore)]
		public string MachineId { get; set; }

		[JsonProperty(PropertyName = "accountId", NullValueHandling = NullValueHandling.Ignore)]
		public string AccountId { get; set; }

		[JsonProperty(PropertyName = "instanceId", NullValueHandling = NullValueHandling.Ignore)]
		public string InstanceId { get; set; }
	}
}
