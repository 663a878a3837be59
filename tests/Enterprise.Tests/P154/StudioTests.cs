using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P112;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.Studio;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Studio.Controllers;
using UiPath.TestManagementHub.Studio.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P154;

/// <summary>
/// Studio's results API: the controller and service as the program registers them (AddStudio,
/// the Studio mapping), with the test management, reporting and attachment services they call
/// recorded in memory.
/// </summary>
public class StudioTests
{
    private readonly Guid _created = Guid.NewGuid();
    private readonly List<(string Method, object[] Args)> _calls = new();
    private readonly ServiceProvider _provider;

    public StudioTests()
    {
        var services = new ServiceCollection().AddLogging()
            .AddSingleton<IOperationContextAccessor, OperationContextAccessor>()
            .AddSingleton(Options.Create(new StorageConfiguration { UploadSizeLimit = 1 }))
            .AddSingleton(new MapperConfiguration(StudioServiceProviderSetup.AddMappingProfiles).CreateMapper());
        Record<IResultWriter>(services, _ => Task.CompletedTask);
        Record<ITestExecutionService>(services, _ => Task.FromResult(new TestExecutionDto { Id = _created }));
        Record<ITestCaseLogService>(services, _ => Task.FromResult(new TestCaseLogDto { Id = _created }));
        Record<ITestCaseLogAssertionService>(services, m => m == "UploadAsync" ? Task.FromResult(new TestCaseLogAssertionDto()) : Task.CompletedTask);
        Record<IRobotLogsService>(services, _ => Task.CompletedTask);
        Record<ITestExecutionAttachmentFacade>(services, _ => Task.FromResult(new TestExecutionAttachmentDto()));
        Record<ITestCaseLogAttachmentFacade>(services, _ => Task.FromResult(new TestCaseLogAttachmentDto()));
        Record<ITestCaseQueryService>(services, _ => Task.FromResult<IEnumerable<TestCaseDto>>(new[] { new TestCaseDto { Id = _created, Name = "Login" } }));
        services.AddStudio();
        _provider = services.BuildServiceProvider();
    }

    private void Record<T>(IServiceCollection services, Func<string, object> answer) where T : class
    {
        var (service, _) = Fake<T>.Create((method, args) =>
        {
            _calls.Add((method, args));
            return answer(method);
        });
        services.AddSingleton<IServiceProxy<T>>(new ServiceProxy<T>(service));
    }

    private T Sent<T>() => _calls.Select(c => c.Args[0]).OfType<T>().Single();

    private StudioController Controller(Dictionary<string, StringValues> form = null, params (string Name, string Content)[] files)
    {
        var controller = ActivatorUtilities.CreateInstance<StudioController>(_provider, NullLogger<StudioController>.Instance);
        var context = new DefaultHttpContext();
        var fileCollection = new FormFileCollection();
        fileCollection.AddRange(files.Select(f => new FormFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(f.Content)), 0, f.Content.Length, "file", f.Name)));
        context.Request.Form = new FormCollection(form ?? new Dictionary<string, StringValues>(), fileCollection);
        controller.ControllerContext = new ControllerContext { HttpContext = context };
        return controller;
    }

    [Fact]
    public async Task Test_set_execution_is_made_in_the_route_project_and_its_totals_reported()
    {
        var project = Guid.NewGuid();
        var start = new DateTime(2026, 12, 13, 23, 50, 0);

        var result = await Controller().TestSetExecution(project, new TestSetExecutionRequest { Name = "Nightly", ExecutionStart = start, ExecutionFinished = start.AddHours(1), ExecutionResult = new TestSetExecutionResult { Passed = 3, Failed = 1 } });

        Assert.Equal(project, Sent<CreateTestExecutionFromStudio>().ProjectId);
        var reported = Sent<CreateExecutionResult>();
        Assert.Equal((_created, project, 3, 1, start), (reported.TestExecutionId, reported.ProjectId, reported.Passed, reported.Failed, reported.ReportingDate));
        Assert.Equal(_created, ((TestSetExecutionDto)((OkObjectResult)result.Result).Value).Id);
    }

    [Fact]
    public async Task Test_case_execution_keeps_the_package_and_test_case_as_automation_names()
    {
        var result = await Controller().TestCaseExecution(new TestCaseExecutionRequest { PackageIdentifier = "Billing.Tests", TestCaseName = "Pay invoice", TestCaseId = Guid.NewGuid() });

        var sent = Sent<CreateTestCaseLogFromStudio>();
        Assert.Equal(("Billing.Tests", "Pay invoice"), (sent.AutomationProjectName, sent.AutomationTestCaseName));
        Assert.Equal(_created, ((TestCaseExecutionDto)((OkObjectResult)result.Result).Value).Id);
    }

    [Fact]
    public async Task Robot_logs_go_to_the_test_case_execution_in_the_route()
    {
        var id = Guid.NewGuid();

        await Controller().RobotLogs(id, new[] { new CreateRobotLogsRequest { Level = UiPath.TestManagementHub.Studio.Abstractions.Enums.RobotLogLevel.Info }, new CreateRobotLogsRequest { Level = UiPath.TestManagementHub.Studio.Abstractions.Enums.RobotLogLevel.Error } });

        var sent = Sent<CreateRobotLogsFromStudio>();
        Assert.Equal((id, 2), (sent.TestCaseLogId, sent.RobotLogs.Count()));
    }

    [Fact]
    public async Task Assertions_go_to_the_test_case_execution_in_the_route()
    {
        var id = Guid.NewGuid();

        await Controller().Assertions(id, new[] { new TestCaseExecutionAssertionRequest { Message = "total is 3" } });

        var sent = Sent<CreateTestCaseLogAssertions>();
        Assert.Equal((id, 1), (sent.TestCaseLogId, sent.Assertions.Count()));
    }

    [Fact]
    public async Task Assertion_with_a_screenshot_is_uploaded_from_studio()
    {
        var id = Guid.NewGuid();
        var file = new FormFile(new MemoryStream(new byte[] { 1, 2 }), 0, 2, "file", "shot.png");

        await Controller().AssertionWithAttachment(id, new TestCaseExecutionAssertionWithAttachmentRequest { Message = "screen", File = file });

        var upload = _calls.Single(c => c.Method == "UploadAsync");
        var sent = (CreateTestCaseLogAssertionWithAttachment)upload.Args[0];
        Assert.Equal((id, "shot.png", 2L, AttachmentSource.Studio), (sent.TestCaseLogId, sent.FileName, sent.FileSize, (AttachmentSource)upload.Args[1]));
    }

    [Fact]
    public async Task Test_set_attachment_takes_the_file_name_from_a_windows_path_and_the_message_tags()
    {
        var id = Guid.NewGuid();
        var form = new Dictionary<string, StringValues> { ["testSetExecutionAttachmentRequestMessage"] = "{\"tags\":[\"nightly\"]}" };

        await Controller(form, (@"C:\runs\report.html", "<html/>")).TestSetExecutionAttachment(id, null);

        var sent = Sent<CreateTestExecutionAttachment>();
        Assert.Equal((id, "report.html", 7L, "nightly"), (sent.TestExecutionId, sent.FileName, sent.FileSize, sent.Tags.Single()));
        Assert.Equal(AttachmentSource.Studio, _calls.Single().Args[1]);
    }

    [Fact]
    public async Task Test_case_attachment_takes_the_file_name_from_a_unix_path()
    {
        var id = Guid.NewGuid();
        var form = new Dictionary<string, StringValues> { ["testCaseExecutionAttachmentRequestMessage"] = "{}" };

        await Controller(form, ("runs/log.txt", "ok")).TestCaseExecutionAttachment(id, null);

        var sent = Sent<CreateTestCaseLogAttachment>();
        Assert.Equal((id, "log.txt"), (sent.TestCaseLogId, sent.FileName));
    }

    [Fact]
    public async Task Attachment_needs_one_file_and_a_readable_message()
    {
        var form = new Dictionary<string, StringValues> { ["testSetExecutionAttachmentRequestMessage"] = "{not json" };

        var noFile = await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Controller(form).TestSetExecutionAttachment(Guid.NewGuid(), null));
        var twoFiles = await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Controller(form, ("a.txt", "a"), ("b.txt", "b")).TestSetExecutionAttachment(Guid.NewGuid(), null));
        var badMessage = await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Controller(form, ("a.txt", "a")).TestSetExecutionAttachment(Guid.NewGuid(), null));

        Assert.Equal(("AttachmentShouldHaveOneFile", "AttachmentShouldHaveOneFile", "AttachmentRequestMessageMissingOrInvalid"), (noFile.Message, twoFiles.Message, badMessage.Message));
        Assert.Empty(_calls);
    }

    [Fact]
    public async Task Test_cases_are_found_by_their_automation_ids()
    {
        var ids = new List<Guid> { Guid.NewGuid() };

        var result = await Controller().GetTestCasesByAutomationIds(ids);

        Assert.Same(ids, _calls.Single().Args[0]);
        Assert.Equal("Login", ((IEnumerable<StudioTestCaseDto>)((OkObjectResult)result.Result).Value).Single().Name);
    }

    /// <summary>
    /// The validators that AddStudio registers: run times in order, long texts and the upload limit
    /// (in megabytes, the limit itself refused).
    /// </summary>
    [Fact]
    public void Registered_validators_refuse_reversed_times_long_texts_and_files_at_the_limit()
    {
        var start = DateTime.UtcNow;
        using var scope = _provider.CreateScope();
        var validators = scope.ServiceProvider;

        var set = validators.GetRequiredService<IValidator<TestSetExecutionRequest>>().Validate(new TestSetExecutionRequest { Name = "n", ExecutionStart = start, ExecutionFinished = start, ExecutionResult = new TestSetExecutionResult() });
        var testCase = validators.GetRequiredService<IValidator<TestCaseExecutionRequest>>().Validate(new TestCaseExecutionRequest { AutomationId = Guid.NewGuid(), TestCaseId = Guid.NewGuid(), TestExecutionId = Guid.NewGuid(), ExecutionStart = start, ExecutionEnd = start.AddSeconds(1), Info = new string('x', 10001) });
        IFormFile File(long length) => new FormFile(Stream.Null, 0, length, "file", "f.bin");
        var attachments = validators.GetRequiredService<IValidator<TestSetExecutionAttachmentRequest>>();

        Assert.Equal(new[] { ErrorCodes.Validation_Studio_ExecutionFinished_Cannot_Be_Before_ExecutionStart }, set.Errors.Select(e => e.ErrorMessage));
        Assert.Equal(new[] { string.Format(ErrorCodes.Validation_Studio_Info_Too_Long, 10000) }, testCase.Errors.Select(e => e.ErrorMessage));
        Assert.False(attachments.Validate(new TestSetExecutionAttachmentRequest { TestSetExecutionAttachmentRequestMessage = "{}", File = File(1024 * 1024) }).IsValid);
        Assert.True(attachments.Validate(new TestSetExecutionAttachmentRequest { TestSetExecutionAttachmentRequestMessage = "{}", File = File(1024 * 1024 - 1) }).IsValid);
    }
}
