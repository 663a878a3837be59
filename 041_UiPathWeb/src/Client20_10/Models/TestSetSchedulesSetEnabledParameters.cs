namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

        public partial class TestSetSchedulesSetEnabledParameters
        {
            /// <summary>
            /// Initializes a new instance of the
            /// TestSetSchedulesSetEnabledParameters class.
            /// </summary>
            public TestSetSchedulesSetEnabledParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the
            /// TestSetSchedulesSetEnabledParameters class.
            /// </summary>
            public TestSetSchedulesSetEnabledParameters(bool enabled, IList<long?> testSetScheduleIds)
            {
                // Enabled is a non-nullable bool, so leaving it unset means false, which would
                // disable the listed schedules.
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
            /// <exception cref="ValidationException">
            /// Thrown if validation fails
            /// </exception>
            public virtual void Validate()
            {
                // Only a null list fails; an empty list, or null ids inside it, pass. Enabled
                // cannot be null, so it needs no check.
                if (TestSetScheduleIds == null)
                {
                    throw new ValidationException(ValidationRules.CannotBeNull, "TestSetScheduleIds");
                }
            }
        }
}
