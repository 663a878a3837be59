/*
 * Shape of a license payload: Products, each with its features and consumption distributions.
 * LicenseInfo.Payload deserializes it using Newtonsoft's default name matching, since no
 * JsonProperty attributes are set.
 */
using System.Collections.Generic;

namespace UiPath.Licensing.Library.Core.Models
{
	public class Product
	{
		public string Name { get; set; }
		public string Code { get; set; }
		public int Quantity { get; set; }
		public string Type { get; set; }
		public IEnumerable<Feature> Features { get; set; }
		public IEnumerable<ConsumptionDistribution> ConsumptionDistributions { get; set; }
    }

    public class ConsumptionDistribution
    {
        /// <summary>
        /// Dates are raw longs, as in LicenseInfo.
        /// </summary>
        public long StartDate { get; set; }
        public long EndDate { get; set; }
        public int Quantity { get; set; }
    }

    public class Feature
	{
        public string Code { get; set; }
		public string Value { get; set; }
		public string Type { get; set; }
	}

	public class LicensePayload
	{
        public IEnumerable<Product> Products { get; set; }
	}
}
