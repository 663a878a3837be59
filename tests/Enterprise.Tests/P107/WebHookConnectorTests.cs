using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P036;
using Enterprise.Tests.P112;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebHook.Connector.Controllers;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Extensions;
using UiPath.TestManagementHub.WebHook.Connector.Mapping;
using UiPath.TestManagementHub.WebHook.Connector.Services;
using UiPath.TestManagementHub.WebHook.Connector.Services.Impl;
using UiPath.TestManagementHub.WebHook.Connector.Validators;
using Xunit;

namespace Enterprise.Tests.P107;

public class WebHookConnectorTests
{
    private static WebHookConnectionDto Connection(string url, WebHookAuthenticationHeader header = WebHookAuthenticationHeader.HMACSHA256) => new()
    {
        Id = Guid.NewGuid(), PayloadUrl = url, Secret = "s3cret", AuthenticationHeaderType = header, SupportsDefectStats = true
    };

    private static WebHookInvocationService Invocation(IOperationContextAccessor accessor)
    {
        var services = new ServiceCollection().AddHttpClients().BuildServiceProvider();
        var factory = new WebHookHttpClientFactory(services.GetRequiredService<IHttpClientFactory>(),
            services.GetRequiredService<UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication.IAuthenticationHandlerFactory>(), accessor);
        return new WebHookInvocationService(NullLogger<WebHookInvocationService>.Instance, factory, accessor);
    }

    [Fact]
    public async Task Invocation_posts_the_stamped_event_signed_with_the_secret_and_returns_the_answer()
    {
        string body = null, signature = null;
        await using var server = await LoopbackHttpServer.StartAsync(async context =>
        {
            signature = context.Request.Headers[HmacSha256AuthenticationHandler.HeaderName];
            body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            await context.Response.WriteAsync("{\"key\":\"EXT-1\"}");
        });
        var accessor = new OperationContextAccessor();
        var tenant = Guid.NewGuid();
        accessor.OperationContext = new OperationContext().WithTenant(tenant);

        var answer = await Invocation(accessor).InvokeWebHookAsync(Connection(server.Url), new PingEventDto());

        Assert.Equal("EXT-1", (string)answer["key"]);
        var expected = "sha256=" + Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes("s3cret"), Encoding.UTF8.GetBytes(body))).ToLowerInvariant();
        Assert.Equal(expected, signature);
        var sent = JObject.Parse(body);
        Assert.Equal((EventTypeNames.Ping, tenant, accessor.OperationContext.CorrelationId), ((string)sent["type"], (Guid)sent["tenantId"], (Guid)sent["correlationId"]));
        Assert.False(string.IsNullOrEmpty((string)sent["eventId"]));
        Assert.Null(accessor.OperationContext.WebHookSecret());
    }

    [Fact]
    public async Task Invocation_with_the_secret_header_type_sends_the_secret_and_a_refusal_throws_with_its_status()
    {
        string secret = null;
        await using var server = await LoopbackHttpServer.StartAsync(context =>
        {
            secret = context.Request.Headers[SecretAuthenticationHandler.HeaderName];
            context.Response.StatusCode = 401;
            return Task.CompletedTask;
        });

        var ex = await Assert.ThrowsAsync<HttpClientApiException>(() =>
            Invocation(new OperationContextAccessor()).InvokeWebHookAsync(Connection(server.Url, WebHookAuthenticationHeader.Secret), new PingEventDto()));

        Assert.Equal((HttpStatusCode.Unauthorized, "s3cret"), (ex.StatusCode, secret));
    }

    [Fact]
    public async Task Defect_kpis_come_from_the_web_hook_and_a_failed_call_gives_a_failed_status()
    {
        var connection = Connection("http://127.0.0.1:1/");
        var (connections, _) = Fake<IWebHookConnectionService>.Create((m, a) => Task.FromResult(connection));
        var answer = JObject.FromObject(new { totalDefects = 10, criticalDefects = 3, openDefects = 4, criticalDefectsLink = "http://crit" });
        var (invocation, invocations) = Fake<IWebHookInvocationService>.Create((m, a) => Task.FromResult(answer));
        var service = new WebHookDefectKpiService(NullLogger<WebHookDefectKpiService>.Instance, connections, invocation);

        var kpis = await service.GetDefectKPIsAsync(connection.Id);

        Assert.Equal((ConnectorKPIStatus.Success, 10, 3, 7, 4, 6, "http://crit"),
            (kpis.Status, kpis.TotalDefects, kpis.CriticalDefects, kpis.ModerateDefects, kpis.OpenDefects, kpis.ClosedDefects, kpis.CriticalDefectsLink));
        Assert.Equal(EventTypeNames.DefectKpi, ((EventDto)invocations.Calls.Single().Args[1]).Type);

        var (failing, _) = Fake<IWebHookInvocationService>.Create((m, a) => Task.FromException<JObject>(new HttpClientApiException("down", HttpStatusCode.BadGateway)));
        var failed = await new WebHookDefectKpiService(NullLogger<WebHookDefectKpiService>.Instance, connections, failing).GetDefectKPIsAsync(connection.Id);
        Assert.Equal(ConnectorKPIStatus.Failed, failed.Status);
    }

    [Fact]
    public async Task Defect_call_back_publishes_the_web_hooks_key_and_a_connection_without_defects_is_refused()
    {
        var capable = true;
        var (connections, _) = Fake<IWebHookConnectionService>.Create((m, a) => Task.FromResult(capable));
        var (bus, published) = Fake<ISimpleServiceBus>.Create((m, a) => Task.CompletedTask);
        var controller = new WebHookConnectorController(NullLogger<WebHookConnectorController>.Instance, connections, bus);
        var request = new UpdateDefectRequest { CorrelationId = Guid.NewGuid(), TmDefectId = Guid.NewGuid(), Key = "EXT-7", Url = "http://ext/7" };

        Assert.IsType<NoContentResult>(await controller.Defect("token", request));
        var synced = (ConnectorDefectSynced)published.Calls.Single().Args[0];
        Assert.Equal((request.TmDefectId, "EXT-7", "http://ext/7", SyncStatus.InProgress), (synced.Id, synced.Key, synced.ExternalUrl, synced.SyncStatus));

        capable = false;
        Assert.IsType<BadRequestResult>(await controller.Defect("token", request));
        Assert.Single(published.Calls);
    }

    [Theory]
    [InlineData("{\"key\":\"EXT-9\",\"url\":\"http://ext/9\"}", SyncStatus.Success, "EXT-9", 1)]
    [InlineData("{\"key\":\"\"}", SyncStatus.None, null, 0)]
    [InlineData(null, SyncStatus.Failed, null, 1)]
    public async Task Create_defect_task_sends_the_defect_with_its_attachments_and_syncs_by_the_answer(string answer, SyncStatus status, string key, int publishedCount)
    {
        var connection = Connection("http://127.0.0.1:1/");
        var (connections, _) = Fake<IWebHookConnectionService>.Create((m, a) => Task.FromResult<IEnumerable<WebHookConnectionDto>>(new[] { connection }));
        var (invocation, invocations) = Fake<IWebHookInvocationService>.Create((m, a) => answer == null
            ? Task.FromException<JObject>(new HttpClientApiException("down", HttpStatusCode.BadGateway))
            : Task.FromResult(JObject.Parse(answer)));
        var (attachments, _) = Fake<IDefectAttachmentFacade>.Create((m, a) => Task.FromResult<IEnumerable<AttachmentContentDto>>(
            new[] { new AttachmentContentDto { FileName = "log.txt", ContentType = "text/plain", Base64 = "YQ==" } }));
        var (attachmentProxy, _) = Fake<IServiceProxy<IDefectAttachmentFacade>>.Create((m, a) => attachments);
        var (bus, published) = Fake<ISimpleServiceBus>.Create((m, a) => Task.CompletedTask);
        var scopes = new ServiceCollection()
            .AddSingleton(connections).AddSingleton(invocation)
            .AddScoped<IValidator<DefectWebHookResponseDto>, DefectWebHookResponseValidator>()
            .BuildServiceProvider().GetRequiredService<IServiceScopeFactory>();
        var mapper = new MapperConfiguration(c => c.AddProfile<WebHookDefectProfile>()).CreateMapper();
        var handler = new WebHookCreateDefectBackgroundTaskHandler(NullLogger<WebHookCreateDefectBackgroundTaskHandler>.Instance, mapper, bus, attachmentProxy, scopes);
        var command = new CreateConnectorDefect { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid(), Name = "Broken", TestCaseLogId = Guid.NewGuid() };

        await handler.ExecuteAsync(mapper.Map<WebHookCreateDefectBackgroundTaskArgs>(command), new WebHookBackgroundTask { CorrelationId = Guid.NewGuid() });

        var sent = (DefectWebHookDto)invocations.Calls.Single().Args[1];
        Assert.Equal((EventTypeNames.DefectCreate, command.Id, "Broken", "log.txt", "text/plain"),
            (sent.Type, sent.TmDefectId, sent.Name, sent.Attachments.Single().FileName, sent.Attachments.Single().AttachmentType));
        Assert.Equal(publishedCount, published.Calls.Count);
        if (publishedCount == 1)
        {
            var synced = (ConnectorDefectSynced)published.Calls.Single().Args[0];
            Assert.Equal((command.Id, status, key), (synced.Id, synced.SyncStatus, synced.Key));
        }
    }

    [Fact]
    public void Defect_call_back_needs_the_hub_defect_and_the_web_hooks_key()
    {
        var validator = new UpdateDefectRequestValidator();
        Assert.True(validator.Validate(new UpdateDefectRequest { TmDefectId = Guid.NewGuid(), Key = "K" }).IsValid);
        var errors = validator.Validate(new UpdateDefectRequest()).Errors.Select(e => e.PropertyName).ToList();
        Assert.Equal(new[] { nameof(UpdateDefectRequest.TmDefectId), nameof(UpdateDefectRequest.Key) }, errors);
    }
}
