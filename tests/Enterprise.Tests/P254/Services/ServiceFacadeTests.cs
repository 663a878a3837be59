using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.Platform.Telemetry.Abstractions;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The services written for part 254 that reach no database: connector types from the loaded
/// plugins, what a defect carries from its test case log, steps from a TaskCapture recording and a
/// client's telemetry event.
/// </summary>
public class ServiceFacadeTests
{
    private static T Fake<T>(Func<MethodInfo, object[], object> answer) => Enterprise.Tests.P444.AttachmentTestHost.Fake<T>(answer);

    private sealed class JiraPlugin : ConnectorPlugin
    {
        public override string Name => "Jira connector";
        public override string Description => "Issues in Jira";
        public override ConnectorType ConnectorType => ConnectorType.Jira;
        public override string Image => "jira.svg";
        public override Capabilities GetDefaultCapabilities() => new() { SyncDefects = true };
        public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => new[] { new FormFieldDto("url", "Server URL", isRequired: true) };
    }

    private static ConnectorModuleLoaderService Loader() => new(Fake<IPluginManager>((method, _) =>
        method.Name == nameof(IPluginManager.GetPlugins) ? new List<ConnectorPlugin> { new JiraPlugin() } : throw new NotSupportedException(method.Name)));

    [Fact]
    public void Connector_types_are_the_loaded_plugins_found_by_type_name_in_any_case()
    {
        var loader = Loader();

        var type = Assert.Single(loader.GetLoadedConnectorTypes());
        Assert.Equal("Jira", type.Name);
        Assert.Equal("Jira connector", type.DisplayName);
        Assert.True(type.Capabilities.SyncDefects);
        Assert.Equal("Jira", loader.GetConnectorTypeDtoByType("jira").Name);
        Assert.Equal("url", Assert.Single(loader.GetConnectorDefaultConfiguration("JIRA")).Key);
    }

    [Fact]
    public void An_unknown_connector_type_has_no_dto_and_its_configuration_is_not_found()
    {
        var loader = Loader();

        Assert.Null(loader.GetConnectorTypeDtoByType("Redmine"));
        Assert.Throws<CustomNotFoundException>(() => loader.GetConnectorDefaultConfiguration("Redmine"));
    }

    [Fact]
    public async Task A_defect_carries_its_logs_in_time_order_and_its_attachments_as_base64()
    {
        var testCaseLogId = Guid.NewGuid();
        var attachmentId = Guid.NewGuid();
        var robotLogs = Fake<IRobotLogsService>((method, args) => Task.FromResult<IEnumerable<RobotLogsDto>>(new[]
        {
            new RobotLogsDto { TestCaseLogId = (Guid)args[0], TimeStamp = new DateTime(2026, 1, 1, 10, 0, 5), Level = RobotLogLevel.Error, Message = "second" },
            new RobotLogsDto { TestCaseLogId = (Guid)args[0], TimeStamp = new DateTime(2026, 1, 1, 10, 0, 1), Level = RobotLogLevel.Info, Message = "first" },
        }));
        var attachments = Fake<IAttachmentService>((method, args) => method.Name switch
        {
            nameof(IAttachmentService.GetAttachmentsForObjectIdAsync) when (Guid)args[0] == testCaseLogId =>
                Task.FromResult<IEnumerable<AttachmentDto>>(new[] { new AttachmentDto { Id = attachmentId, ObjectId = testCaseLogId, FileName = "screen.png" } }),
            nameof(IAttachmentService.GetDownloadStreamForIdAsync) when (Guid)args[0] == attachmentId =>
                Task.FromResult(new DownloadDto { Id = attachmentId, FileName = "screen.png", Stream = new MemoryStream(new byte[] { 1, 2, 3 }) }),
            _ => throw new NotSupportedException(method.Name)
        });
        var facade = new DefectAttachmentFacade(robotLogs, attachments);

        var logs = (await facade.GetLogs(testCaseLogId)).Split(Environment.NewLine);
        var content = Assert.Single(await facade.GetAttachments(testCaseLogId));

        Assert.EndsWith("Info first", logs[0]);
        Assert.EndsWith("Error second", logs[1]);
        Assert.Equal("screen.png", content.FileName);
        Assert.Equal("image/png", content.ContentType);
        Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), content.Base64);
    }

    private static IAttachmentService Recording(Guid testCaseId, string documentJson) => Fake<IAttachmentService>((method, args) => method.Name switch
    {
        nameof(IAttachmentService.GetAttachmentsForObjectIdAsync) when (Guid)args[0] == testCaseId && (AttachmentSource?)args[1] == AttachmentSource.TaskCapture =>
            Task.FromResult<IEnumerable<AttachmentDto>>(documentJson == null
                ? new[] { new AttachmentDto { Id = Guid.NewGuid(), FileName = "step1.jpg" } }
                : new[] { new AttachmentDto { Id = Guid.NewGuid(), FileName = "step1.jpg" }, new AttachmentDto { Id = Guid.Empty, FileName = "document.json" } }),
        nameof(IAttachmentService.GetDownloadStreamForIdAsync) =>
            Task.FromResult(new DownloadDto { FileName = "document.json", Stream = new MemoryStream(Encoding.UTF8.GetBytes(documentJson)) }),
        _ => throw new NotSupportedException(method.Name)
    });

    [Fact]
    public async Task A_recording_becomes_steps_appended_to_its_test_case()
    {
        var testCaseId = Guid.NewGuid();
        List<CreateTestStep> created = null;
        var steps = Fake<ITestStepService>((method, args) =>
        {
            if (method.Name != nameof(ITestStepService.CreateAllAsync) || (Guid)args[0] != testCaseId)
                throw new NotSupportedException(method.Name);
            created = ((IEnumerable<CreateTestStep>)args[1]).ToList();
            return Task.FromResult(new BulkAddTestStepResponseDto { SavedCount = created.Count });
        });
        const string document = "{\"steps\":[" +
            "{\"id\":\"8a3c2a36-4f6e-4bb4-9d55-1d2c0f0c0001\",\"variables\":[{\"name\":\"StepTitle\",\"value\":\"Open%20the%20%3Cb%3Elogin%3C%2Fb%3E%20page\"},{\"name\":\"StepDescription\",\"value\":\"The%20form%20shows\"}]}," +
            "{\"id\":\"8a3c2a36-4f6e-4bb4-9d55-1d2c0f0c0002\",\"variables\":[{\"name\":\"StepTitle\",\"value\":\"Sign%20in\"}]}]}";

        var saved = await new TestStepFacade(Recording(testCaseId, document), steps)
            .CreateFromTaskCaptureRecordingAsync(new CreateStepsFromTaskCaptureRecording { TestCaseId = testCaseId });

        Assert.Equal(2, saved);
        Assert.Equal("Open the login page", created[0].Description);
        Assert.Equal("The form shows", created[0].ExpectedResult);
        Assert.Equal("Sign in", created[1].Description);
        Assert.Equal(string.Empty, created[1].ExpectedResult);
    }

    [Fact]
    public async Task A_test_case_without_a_recorded_step_list_is_not_found()
    {
        var testCaseId = Guid.NewGuid();
        var steps = Fake<ITestStepService>((method, _) => throw new NotSupportedException(method.Name));

        await Assert.ThrowsAsync<CustomNotFoundException>(() => new TestStepFacade(Recording(testCaseId, null), steps)
            .CreateFromTaskCaptureRecordingAsync(new CreateStepsFromTaskCaptureRecording { TestCaseId = testCaseId }));
    }

    internal sealed class Telemetry : ITmhTelemetry, ITelemetryContext
    {
        public List<string> Events { get; } = new();
        public Dictionary<string, double> Tracked { get; } = new();
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double>();
        public ITelemetryContext CurrentContext => this;
        public void TrackEvent(string eventName) => Events.Add(eventName);
        public void TrackException(Exception exception) { }
        public void TrackMetric(string name, double value) => Tracked[name] = value;
        public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();
        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) => operation();
        public Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation) => operation();
    }

    [Fact]
    public void A_client_event_is_tracked_with_its_dimensions_and_metrics()
    {
        var telemetry = new Telemetry();
        var telemetryEvent = new TelemetryEvent { Name = "Page.Opened" };
        telemetryEvent.CustomDimensions["page"] = "tests";
        telemetryEvent.CustomMetrics["ms"] = 12;

        new TelemetryService(telemetry).TrackEvent(telemetryEvent);

        Assert.Equal("tests", telemetry.Properties["page"]);
        Assert.Equal(12, telemetry.Tracked["ms"]);
        Assert.Equal(new[] { "Page.Opened" }, telemetry.Events);
    }
}
