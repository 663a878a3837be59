/*
 * Deactivation request bodies. Both classes serialize to the same three JSON fields, licenseCode,
 * licensingModelData and metadata, so only the type name tells them apart. Null dictionaries are
 * written as JSON null because no NullValueHandling is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Licensing.Library.Core.Models
{
	public class DeactivationByActivationIdRequest
	{
		[JsonProperty(PropertyName = "licenseCode")]
		public string LicenseCode { get; set; }

		[JsonProperty(PropertyName = "licensingModelData")]
		public IDictionary<string, string> LicensingModelData { get; set; }

		[JsonProperty(PropertyName = "metadata")]
		public IDictionary<string, string> Metadata { get; set; }
	}

	public class DeactivationRequest
	{
		[JsonProperty(PropertyName = "licenseCode")]
		public string LicenseCode { get; set; }

		[JsonProperty(PropertyName = "licensingModelData")]
		public IDictionary<string, string> LicensingModelData { get; set; }

		[JsonProperty(PropertyName = "metadata")]
		public IDictionary<string, string> Metadata { get; set; }
	}
}
