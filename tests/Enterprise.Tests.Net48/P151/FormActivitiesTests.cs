using System;
using System.Collections.Generic;
using TelemetryClient.Contracts;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.ContactCenter.Shared.Telemetry;
using UiPath.Form.Activities;
using Xunit;

namespace Enterprise.Tests.P151
{
    // System.Activities doesn't load under Mono: the form activities' runs are followed through the
    // code; their property texts and the telemetry that each run ends with are tested here.
    public class FormActivitiesTests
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

        private static (TelemetryHelper Helper, CustomTelemetryOperation Operation, IOperation Started, Runtime Runtime) Start()
        {
            var runtime = new Runtime();
            var helper = new TelemetryHelper { ActivityName = "UiPath.Form.Activities.FormActivity", ActivityPackage = "UiPath.Form.Activities" };
            var operation = new CustomTelemetryOperation(helper.ActivityName, helper.ActivityPackage) { RealtimeForms = true };
            return (helper, operation, TelemetryProvider.GetClient(runtime).StartOperation(operation), runtime);
        }

        [Fact]
        public void Property_texts_come_from_the_form_activities_resources()
        {
            Assert.Equal(UiPath.Form.Activities.Properties.UiPath_Form_Activities.FormTitleDisplayName, new LocalizedDisplayNameAttribute("FormTitleDisplayName").DisplayName);
            Assert.Equal(UiPath.Form.Activities.Properties.UiPath_Form_Activities.DataBinding, new LocalizedCategoryAttribute("DataBinding").Category);
            Assert.Equal(UiPath.Form.Activities.Properties.UiPath_Form_Activities.FormFieldsOutputData, new LocalizedDescriptionAttribute("FormFieldsOutputData").Description);
            Assert.Equal("NoSuchKey", new LocalizedDisplayNameAttribute("NoSuchKey").DisplayName);
        }

        [Fact]
        public void A_run_ends_its_operation_once_with_success_or_the_failure_message()
        {
            var success = Start();
            success.Helper.SetTelemetryStatus(success.Started, success.Operation, "Success", true, "", true);
            success.Started.Dispose();
            Assert.Single(success.Runtime.Sent);
            Assert.Contains("\"Result\":\"Success\"", success.Runtime.Sent[0]);
            Assert.True(success.Started.Success);

            var failure = Start();
            failure.Helper.ThrowError(failure.Started, failure.Operation, new InvalidOperationException("no host"), "Form Activity Exception", true);
            Assert.Single(failure.Runtime.Sent);
            Assert.Contains("\"Result\":\"Failed: no host\"", failure.Runtime.Sent[0]);
            Assert.False(failure.Started.Success);
        }
    }
}
