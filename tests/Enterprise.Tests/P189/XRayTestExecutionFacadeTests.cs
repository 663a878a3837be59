using System;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P046;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Handler;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XrayServer.Connector.Handler;
using Xunit;

namespace Enterprise.Tests.P189;

public class XRayTestExecutionFacadeTests
{
    private static async Task<Guid> AddConnectionAsync(XRayTestHost host, XRayConnectionEntity connection, string testKey, Guid tmTestCaseId)
    {
        connection.Id = Guid.NewGuid();
        connection.TenantId = host.TenantId;
        connection.TmProjectId = host.ProjectId;
        connection.Token = Guid.NewGuid().ToString();
        connection.EncryptionType = UiPath.TestManagementHub.XRay.Connector.Payloads.Enums.EncryptionType.Key;
        await host.InScopeAsync(async s =>
        {
            var db = s.GetRequiredService<XRayConnectorDbContext>();
            db.Connections.Add(connection);
            db.TestCases.Add(new XRayTestCaseEntity { Id = Guid.NewGuid(), ConnectionId = connection.Id, JiraKey = testKey, TmTestCaseId = tmTestCaseId, TmProjectId = host.ProjectId, TenantId = host.TenantId });
            await db.SaveChangesAsync();
        });
        return connection.Id;
    }

    /// <summary>
    /// A manual run is mirrored for each configured Xray connection of its project (a connection
    /// whose settings were deleted gets none); when it finishes, its results go to Xray under that
    /// connection's test keys, the record is linked to the issue Xray answers with, and the next
    /// import goes to that issue. Deleting the connector removes the mirrored run and its results.
    /// </summary>
    [Fact]
    public async Task Finished_manual_run_is_imported_into_xray_server_and_linked_to_its_issue()
    {
        await using var host = XrayServerConnectorTests.ServerHost();
        await host.ServeAsync((_, _) => (200, "{\"testExecIssue\":{\"id\":\"100\",\"key\":\"XR-100\"}}"));
        var tmTestCase = Guid.NewGuid();
        var connection = await AddConnectionAsync(host, new XRayConnectionEntity { ServerUrl = host.Url, Username = "ann", Password = "terces", ProjectKey = "XR", Type = ConnectorType.XrayServer }, "XR-7", tmTestCase);
        await AddConnectionAsync(host, new XRayConnectionEntity { ServerUrl = string.Empty, Type = ConnectorType.XrayServer }, "OLD-7", tmTestCase);
        var run = Guid.NewGuid();

        await host.InScopeAsync(async s =>
        {
            var executions = s.GetRequiredService<XRayTestExecutionHandler>();
            await executions.Handle(new TestExecutionCreated { Id = run, ProjectId = host.ProjectId, Name = "Nightly", Status = TestExecutionStatus.Running, ExecutionType = ExecutionType.Manual });
            await s.GetRequiredService<XRayTestCaseLogHandler>().Handle(new TestCaseLogCreated { TestCaseId = tmTestCase, TestExecutionId = run, Result = Result.Passed });
            await executions.Handle(new TestExecutionUpdated { Id = run, Name = "Nightly", Status = TestExecutionStatus.Finished, ExecutionType = ExecutionType.Manual });
            await executions.Handle(new TestExecutionUpdated { Id = run, Name = "Nightly", Status = TestExecutionStatus.Finished, ExecutionType = ExecutionType.Manual });
        });

        Assert.Equal(2, host.Requests.Count);
        Assert.All(host.Requests, r => Assert.Equal(("POST", "/rest/raven/1.0/import/execution", XrayServerConnectorTests.Basic("ann", "secret")), (r.Method, r.PathAndQuery, r.Authorization)));
        var first = JObject.Parse(host.Requests[0].Body);
        Assert.Equal(("XR", "Nightly", "XR-7", "PASS"), ((string)first["info"]["project"], (string)first["info"]["summary"], (string)first["tests"].Single()["testKey"], (string)first["tests"].Single()["status"]));
        Assert.Null(first["testExecutionKey"]);
        Assert.Equal("XR-100", (string)JObject.Parse(host.Requests[1].Body)["testExecutionKey"]);
        var mirrored = await host.InScopeAsync(s => s.GetRequiredService<XRayConnectorDbContext>().TestExecutions.ToListAsync());
        Assert.Equal((connection, "XR-100", 100L, SyncStatus.Success), (mirrored.Single().ConnectionId, mirrored.Single().JiraKey, mirrored.Single().JiraId, mirrored.Single().SyncStatus));

        await host.InScopeAsync(s => s.GetRequiredService<XrayServerConnectionHandler>().Handle(new ConnectorDeleted { Id = connection, Type = "XrayServer" }));

        await host.InScopeAsync(async s =>
        {
            var db = s.GetRequiredService<XRayConnectorDbContext>();
            Assert.Empty(await db.TestExecutions.ToListAsync());
            Assert.Empty(await db.TestCaseLogs.ToListAsync());
        });
    }

    /// <summary>
    /// The orchestrator's task imports an automated run into Xray Cloud: a token is got at the
    /// configured cloud URL for the connection's client id and secret, and results are sent with it
    /// in the cloud's status words.
    /// </summary>
    [Fact]
    public async Task Orchestrator_task_imports_results_into_xray_cloud_with_a_token_for_the_client()
    {
        await using var host = XrayServerConnectorTests.ServerHost();
        await host.ServeAsync((_, path) => (200, path.EndsWith("/authenticate") ? "\"tok\"" : "{\"id\":\"200\",\"key\":\"XC-200\"}"));
        var tmTestCase = Guid.NewGuid();
        var connection = await AddConnectionAsync(host, new XRayConnectionEntity { ServerUrl = "https://acme.example", ClientId = "cid", ClientSecret = "terces", ProjectKey = "XC", Type = ConnectorType.XrayCloud }, "XC-3", tmTestCase);
        var run = Guid.NewGuid();
        await host.InScopeAsync(async s =>
        {
            var db = s.GetRequiredService<XRayConnectorDbContext>();
            db.TestExecutions.Add(new XRayTestExecutionEntity { Id = Guid.NewGuid(), ConnectionId = connection, TmTestExecutionId = run, Name = "Robot run", TenantId = host.TenantId });
            db.TestCaseLogs.Add(new XRayTestCaseLogEntity { Id = Guid.NewGuid(), TestCaseId = tmTestCase, TestExecutionId = run, VariationId = string.Empty, Result = UiPath.TestManagementHub.XRay.Connector.Payloads.Enums.Result.Failed, TenantId = host.TenantId });
            await db.SaveChangesAsync();
        });

        await host.InScopeAsync(s => s.GetRequiredService<XRayOrchestratorBackgroundTaskHandler>().ExecuteAsync(new XRayOrchestratorBackgroundTaskArgs { TmTestExecutionId = run }, new XRayBackgroundTask()));

        Assert.Equal(new[] { "POST /api/v2/authenticate", "POST /api/v2/import/execution" }, host.Requests.Select(r => r.Method + " " + r.PathAndQuery));
        var credentials = JObject.Parse(host.Requests[0].Body);
        Assert.Equal(("cid", "secret"), ((string)credentials["client_id"], (string)credentials["client_secret"]));
        Assert.Equal("Bearer tok", host.Requests[1].Authorization);
        Assert.Equal(("XC-3", "FAILED"), ((string)JObject.Parse(host.Requests[1].Body)["tests"].Single()["testKey"], (string)JObject.Parse(host.Requests[1].Body)["tests"].Single()["status"]));
        var mirrored = await host.InScopeAsync(s => s.GetRequiredService<XRayConnectorDbContext>().TestExecutions.SingleAsync());
        Assert.Equal("XC-200", mirrored.JiraKey);
    }
}
