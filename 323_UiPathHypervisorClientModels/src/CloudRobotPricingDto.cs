/*
 * Groups two pricing lists, one per cost profile and one per robot unit, into one object
 * serialized through Newtonsoft.Json.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    public class CloudRobotPricingDto
    {
        public CloudRobotPricingDto()
        {
        }
        /// <summary>
        /// Stores the given list references as they are; an omitted list stays null, so callers
        /// must check before enumerating.
        /// </summary>
        public CloudRobotPricingDto(IList<CostProfilePricingDto> costProfilePricings = default, IList<RobotUnitPricing> robotUnitPricings = default)
        {
            CostProfilePricings = costProfilePricings;
            RobotUnitPricings = robotUnitPricings;
        }

        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "CostProfilePricings")]
        public IList<CostProfilePricingDto> CostProfilePricings { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "RobotUnitPricings")]
        public IList<RobotUnitPricing> RobotUnitPricings { get; set; }
    }
}
