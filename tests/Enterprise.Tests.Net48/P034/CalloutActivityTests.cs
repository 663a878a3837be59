using System.Collections.Generic;
using TelemetryClient.Contracts.Model;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Callout.Activity;
using UiPath.ContactCenter.Shared.Telemetry;
using Xunit;

namespace Enterprise.Tests.P034
{
    // System.Activities doesn't load under Mono: the activity's run is followed through the code;
    // its property names and its telemetry are tested here.
    public class CalloutActivityTests
    {
        private class Runtime : IWorkflowRuntime, ITelemetryProxy
        {
            public List<string> Sent { get; } = new List<string>();
            public ITelemetryProxy TelemetryProxy => this;
            public IRobotSettings RobotSettings => null;
            public void Log(LogMessage message, System.Guid workflowInstanceId) { }
            public bool HasFeature(string feature) => false;
            public void AddExecutorCompletedCallback(System.Func<ExecutorCompletedCallbackParameters, System.Threading.Tasks.Task> callback) { }
            public void Send(string serializedTelemetry) => Sent.Add(serializedTelemetry);
        }

        [Fact]
        public void Property_names_come_from_the_resources_and_an_unknown_key_shows_itself()
        {
            Assert.Equal("Width", new LocalizedDisplayNameAttribute("Width").DisplayName);
            Assert.Equal("Callout", new LocalizedDisplayNameAttribute("CalloutActivityDisplayName").DisplayName);
            Assert.Equal("NoSuchKey", new LocalizedDescriptionAttribute("NoSuchKey").Description);
        }

        [Fact]
        public void An_operation_reaches_the_runtime_once_with_its_result_and_no_runtime_gives_no_client()
        {
            Assert.Null(TelemetryProvider.GetClient(null));

            var runtime = new Runtime();
            var operation = new CustomTelemetryOperation("CallOutActivity", "UiPath.Callout.Activity");
            var started = TelemetryProvider.GetClient(runtime).StartOperation(operation);
            operation.Result = "Dismissed";
            started.Dispose();
            started.Dispose();

            Assert.Single(runtime.Sent);
            Assert.Contains("\"Result\":\"Dismissed\"", runtime.Sent[0]);
        }
    }
}
