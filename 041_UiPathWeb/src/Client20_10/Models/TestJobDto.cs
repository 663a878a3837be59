/*
 * Reports one test job: the robot and machine names, an info string, a state, and an id. Every
 * member is nullable and optional, and there is no validation.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

        public partial class TestJobDto
        {
            /// <summary>
            /// Initializes a new instance of the TestJobDto class.
            /// </summary>
            public TestJobDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TestJobDto class.
            /// </summary>
            public TestJobDto(string robotName = default(string), string machineName = default(string), string info = default(string), TestJobDtoState? state = default(TestJobDtoState?), long? id = default(long?))
            {
                RobotName = robotName;
                MachineName = machineName;
                Info = info;
                State = state;
                Id = id;
            }

            [JsonProperty(PropertyName = "RobotName")]
            public string RobotName { get; set; }

            [JsonProperty(PropertyName = "MachineName")]
            public string MachineName { get; set; }

            [JsonProperty(PropertyName = "Info")]
            public string Info { get; set; }

            /// <summary>
            /// State is a nullable TestJobDtoState, so a response without a state, or with an
            /// explicit null, leaves it null rather than at a default enum member.
            /// </summary>
            [JsonProperty(PropertyName = "State")]
            public TestJobDtoState? State { get; set; }

            [JsonProperty(PropertyName = "Id")]
            public long? Id { get; set; }

        }
}
