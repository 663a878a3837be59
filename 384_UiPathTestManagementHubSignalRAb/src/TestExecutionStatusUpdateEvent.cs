/*
 * Carries a status for one execution; its group id is the execution id and its name is the class
 * name.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents
{
    public class TestExecutionStatusUpdateEvent : SignalREventBase
    {
        [JsonProperty(nameof(ExecutionId))]
        public string ExecutionId { get; set; } = string.Empty;
        [JsonProperty(nameof(Status))]
        public string Status { get; set; } = string.Empty;

        /// <summary>
        /// Returns empty unless ExecutionId was set, since the property defaults to empty.
        /// </summary>
        public override string GetGroupId()
        {
            return ExecutionId;
        }

        public override string GetName()
        {
            return nameof(TestExecutionStatusUpdateEvent);
        }
    }
}
