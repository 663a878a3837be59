using System;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class RoboticsOpsResponseTests
    {
        [Fact]
        public void Policies_are_equal_by_name_availability_and_data_text_whatever_their_signature_and_time()
        {
            var policy = new RoboticsOpsResponse { PolicyName = "p", Availability = 1, Data = JObject.Parse("{\"a\":1,\"b\":2}"), Signature = "s1", LastUpdatedUtc = DateTime.UtcNow };
            var resigned = new RoboticsOpsResponse { PolicyName = "p", Availability = 1, Data = JObject.Parse("{\"a\":1,\"b\":2}"), Signature = "s2" };
            var reordered = new RoboticsOpsResponse { PolicyName = "p", Availability = 1, Data = JObject.Parse("{\"b\":2,\"a\":1}") };

            Assert.Equal(policy, resigned);
            Assert.Equal(policy.GetHashCode(), resigned.GetHashCode());
            Assert.NotEqual(policy, reordered);
            Assert.NotEqual(policy, new RoboticsOpsResponse { PolicyName = "p", Availability = 2, Data = policy.Data });
            Assert.False(policy.Equals(null));
            Assert.Equal(new RoboticsOpsResponse(), new RoboticsOpsResponse());
        }
    }
}
