using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteAgent.Services;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// The later agent's web download service: the project archive comes from the backend's project
/// route, for the job whose id the client is given; a refused download fails with the server's text.
/// </summary>
public class StudioWebDownloadServiceTests
{
    private sealed class Client : IStudioWebHttpClient
    {
        public readonly List<string> Requests = new();
        public Guid MasterJobId;
        public HttpResponseMessage Response;

        public void SetMasterJobId(Guid masterJobId) => MasterJobId = masterJobId;

        public Task<HttpResponseMessage> GetAsync(string uri, CancellationToken cancellationToken)
        {
            Requests.Add(uri);
            return Task.FromResult(Response);
        }

        public Task<HttpResponseMessage> PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken) =>
            throw new NotSupportedException();
    }

    private static (StudioWebDownloadService, Client) Create(HttpResponseMessage response, Guid jobId)
    {
        var client = new Client { Response = response };
        var service = new StudioWebDownloadService(client);
        service.Setup(new SignalrDebugOptions { MasterJobId = jobId }, new StudioWebOptions { BackendUrl = "http://backend" });
        service.SetProjectDetails(new ProjectStorage { ProjectId = "p1", BuildVersion = "3" });
        return (service, client);
    }

    [Fact]
    public async Task ProjectArchiveIsDownloadedFromTheProjectRouteForTheJob()
    {
        var jobId = Guid.NewGuid();
        var (service, client) = Create(new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 1, 2, 3 }) }, jobId);

        using var stream = await service.GetProjectArchiveAsync(CancellationToken.None);
        using var copy = new MemoryStream();
        await stream.CopyToAsync(copy);

        Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
        Assert.Equal(new[] { "http://backend/api/Project/p1/Archive" }, client.Requests);
        Assert.Equal(jobId, client.MasterJobId);
    }

    [Fact]
    public async Task RefusedArchiveDownloadFailsWithTheServersText()
    {
        var (service, _) = Create(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("no such project") }, Guid.NewGuid());

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => service.GetProjectArchiveAsync(CancellationToken.None));

        Assert.Contains("no such project", error.Message);
    }
}
