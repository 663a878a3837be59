using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Same shape as SetEnabledParameters but for test-set schedules, with the constructor taking
    /// enabled before the ids. Swapping the arguments does not compile because the types differ.
    /// </summary>
    public class SetEnabledParametersModel
    {
        /// <summary>
        /// Initializes a new instance of the SetEnabledParametersModel class.
        /// </summary>
        public SetEnabledParametersModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetEnabledParametersModel class.
        /// </summary>
        public SetEnabledParametersModel(bool enabled, IList<long?> testSetScheduleIds)
        {
            Enabled = enabled;
            TestSetScheduleIds = testSetScheduleIds;
        }

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "testSetScheduleIds")]
        public IList<long?> TestSetScheduleIds { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only a null list is rejected. An empty list or null entries pass.
            if (TestSetScheduleIds == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TestSetScheduleIds");
            }
        }
    }
}
