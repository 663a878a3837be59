using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using Xunit;

namespace Enterprise.Tests.P384
{
    public class SignalREventTests
    {
        [Fact]
        public void StatusUpdateEvent_IsGroupedByExecutionAndSerializedWithItsFields()
        {
            SignalREventBase updateEvent = new TestExecutionStatusUpdateEvent { ExecutionId = "42", Status = "Passed" };

            var json = JObject.Parse(updateEvent.ToString());

            Assert.Equal("42", updateEvent.GetGroupId());
            Assert.Equal("TestExecutionStatusUpdateEvent", updateEvent.GetName());
            Assert.Equal("42", (string)json["ExecutionId"]);
            Assert.Equal("Passed", (string)json["Status"]);
        }
    }
}
