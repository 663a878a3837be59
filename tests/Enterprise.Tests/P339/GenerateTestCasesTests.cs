using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.AISolutions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.AISolutions.Services.Impl;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P339;

public class GenerateTestCasesTests
{
    private static readonly Guid Tenant = Guid.NewGuid();
    private static readonly Guid Project = Guid.NewGuid();
    private static readonly Guid Requirement = Guid.NewGuid();
    private static readonly Guid User = Guid.NewGuid();

    private static AISolutionsTestHost Host(Stream attachment, bool platformJoined = true) => new(services =>
    {
        services.AddSingleton(Stub<IRequirementService>.Of((method, args) => method.Name == "GetByIdAsync"
            ? Task.FromResult(new RequirementDto { Id = Requirement, Name = "Login", ObjKey = "ABC-12", Description = "Users log in with e-mail." })
            : throw new NotSupportedException(method.Name)));
        services.AddSingleton(Stub<IProjectService>.Of((method, args) => method.Name == "GetByIdAsync"
            ? Task.FromResult(new ProjectDto { Id = Project, ProjectPrefix = "ABC" })
            : throw new NotSupportedException(method.Name)));
        var attachmentId = Guid.NewGuid();
        services.AddSingleton(Stub<IAttachmentService>.Of((method, args) => method.Name switch
        {
            "GetFilteredAsync" when ((AttachmentsRequestModel)args[0]).ObjectIds.Single() == Requirement && attachment != null =>
                Task.FromResult(new PagingModel<AttachmentDto>(1, 10, 1, [new AttachmentDto { Id = attachmentId, FileExtension = ".docx" }])),
            "GetFilteredAsync" => Task.FromResult(new PagingModel<AttachmentDto>(0, 10, 1, [])),
            "GetDownloadStreamForIdAsync" when (Guid)args[0] == attachmentId => Task.FromResult(new DownloadDto { Stream = attachment }),
            _ => throw new NotSupportedException(method.Name),
        }));
    }, platformJoined);

    private static Stream WordDocument(string text)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        using (var writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
        {
            writer.Write($"<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>{text}</w:t></w:r></w:p></w:body></w:document>");
        }

        stream.Position = 0;
        return stream;
    }

    private static async Task<(Guid ActivityId, GenerateTestCasesBackgroundTaskArgs Args)> Queue(AISolutionsTestHost host)
    {
        using var _ = host.Services.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c
            .WithTenant(Tenant, "acme-tenant").WithAccount(Guid.NewGuid(), "acme").WithProject(Project)
            .WithUserContext(new UserContext { UserId = User, IdentityProviderId = User }));
        var activity = await host.Services.CreateScope().ServiceProvider.GetRequiredService<ILlmActivityService>()
            .EnqueueGenerateTestCasesTaskAsync(new GenerateTestCasesForRequirement { RequirementId = Requirement });
        return (activity.Id, (GenerateTestCasesBackgroundTaskArgs)host.Tasks.Queued.Single().Args);
    }

    private static Task<BackgroundTaskResult> Run(AISolutionsTestHost host, GenerateTestCasesBackgroundTaskArgs args, int retryCount) =>
        ActivatorUtilities.CreateInstance<GenerateTestCasesBackgroundTaskHandler>(host.Services)
            .ExecuteAsync(args, new AISolutionsBackgroundTask { TenantId = Tenant, RetryCount = retryCount, MaxRetries = 1 });

    private static async Task<LlmActivityStatusAndResponse> Activity(AISolutionsTestHost host, Guid id)
    {
        using var _ = host.Services.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(Tenant, "acme-tenant"));
        var activity = (await host.Services.CreateScope().ServiceProvider.GetRequiredService<ILlmActivityService>().GetByObjectIdAsync(Requirement)).SingleOrDefault(a => a.Id == id);
        return activity == null ? null : new LlmActivityStatusAndResponse(activity.ActivityStatus, activity.Response);
    }

    private record LlmActivityStatusAndResponse(ActivityStatus Status, string Response);

    /// <summary>
    /// The queued task sends the requirement's description and its Word attachment to the model,
    /// stores the test cases of the reply that fit the test case shape (dropping the others), and
    /// the user is told through a notification that links to the requirement.
    /// </summary>
    [Fact]
    public async Task Generation_task_stores_the_generated_test_cases_and_notifies_the_user()
    {
        using var host = Host(WordDocument("Passwords expire after 90 days."));
        host.Gateway.Reply = () => GatewayReplies.ChatReply(
            "Here you go:\n```json\n[{\"TestCaseTitle\":\"Log in\",\"ReasonOfImportance\":\"Core\",\"Steps\":[{\"ActionToPerform\":\"Sign in\",\"ExpectedBehaviour\":\"Home page\"}]}," +
            "{\"TestCaseTitle\":\"Bad\",\"Priority\":\"High\"}]\n```");
        var (activityId, args) = await Queue(host);

        Assert.Same(BackgroundTaskResult.Ok, await Run(host, args, retryCount: 0));

        var activity = await Activity(host, activityId);
        Assert.Equal(ActivityStatus.Success, activity.Status);
        Assert.Equal("Log in", Assert.Single(JArray.Parse(activity.Response))["TestCaseTitle"]);

        var (request, body) = Assert.Single(host.Gateway.Requests);
        Assert.Equal("https://llm.test/gateway/openai/chat?api-version=1", request.RequestUri.ToString());
        Assert.Equal("20", request.Headers.GetValues("X-UIPATH-LLMGateway-TimeoutSeconds").Single());
        var userPrompt = (string)JObject.Parse(body)["messages"][1]["content"];
        Assert.Contains("Users log in with e-mail.", userPrompt);
        Assert.Contains("Passwords expire after 90 days.", userPrompt);
        Assert.Contains("JSON array", (string)JObject.Parse(body)["messages"][0]["content"]);

        var notification = Assert.Single(host.Notifications.Messages);
        Assert.Equal("AI.GenerateTestCases.Success", notification.TopicName);
        Assert.Equal($"https://cloud.test/ABC/requirement/ABC-12?llmaid={activityId}&tcn=true", notification.RedirectionUrl);
        Assert.Equal(("ABC-12", "Login"), (notification.MessageParam["requirementObjKey"], notification.MessageParam["requirementName"]));
        Assert.Equal((Tenant, User), (notification.TenantId.Value, notification.TargetUser.Value));
    }

    /// <summary>
    /// A failed generation with a retry left is thrown back to the scheduler with the activity kept
    /// and nobody told; on the last attempt the activity is deleted, the user is told it failed and
    /// the task ends.
    /// </summary>
    [Fact]
    public async Task Failed_generation_is_retried_then_reported_as_a_failure()
    {
        using var host = Host(attachment: null);
        host.Gateway.Reply = () => new HttpResponseMessage(HttpStatusCode.BadGateway);
        var (activityId, args) = await Queue(host);

        await Assert.ThrowsAnyAsync<HttpRequestException>(() => Run(host, args, retryCount: 0));
        Assert.Equal(ActivityStatus.InProgress, (await Activity(host, activityId)).Status);
        Assert.Empty(host.Notifications.Messages);

        Assert.Same(BackgroundTaskResult.Ok, await Run(host, args, retryCount: 1));
        Assert.Null(await Activity(host, activityId));
        Assert.Equal("AI.GenerateTestCases.Failure", Assert.Single(host.Notifications.Messages).TopicName);
        Assert.DoesNotContain("PLACE_HOLDER", (string)JObject.Parse(host.Gateway.Requests[0].Body)["messages"][1]["content"]);
    }

    /// <summary>
    /// No notification goes out for a status that is not an outcome, nor anywhere the platform (and
    /// so its notification service) is not joined.
    /// </summary>
    [Fact]
    public async Task Notifications_need_an_outcome_and_the_platform()
    {
        foreach (var (platformJoined, status) in new[] { (true, ActivityStatus.InProgress), (false, ActivityStatus.Success) })
        {
            using var host = Host(attachment: null, platformJoined);
            await host.Services.GetRequiredService<ISimpleServiceBus>().Send(new LlmTestCasesGenerationNotification { Status = status, ProjectPrefix = "ABC", RequirementObjectKey = "ABC-1" });
            Assert.Empty(host.Notifications.Messages);
        }
    }

    /// <summary>
    /// A model name the gateway settings do not list is refused before anything is sent.
    /// </summary>
    [Fact]
    public async Task Unknown_model_is_refused()
    {
        using var host = Host(attachment: null);
        var gateway = host.Services.CreateScope().ServiceProvider.GetRequiredService<ILlmGatewayService>();

        await Assert.ThrowsAsync<ArgumentException>(() => gateway.InvokeOpenAIApiAsync<string>("gpt-0", "system", "user"));
        Assert.Empty(host.Gateway.Requests);
    }
}
