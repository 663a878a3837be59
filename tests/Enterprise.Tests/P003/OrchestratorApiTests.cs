using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api.Utilities;
using Xunit;

namespace Enterprise.Tests.P003;

public class OrchestratorApiTests
{
    private sealed class Dated
    {
        public DateTime When { get; set; }

        public string Note { get; set; }
    }

    [Fact]
    public void KeyValuesPairByIndexAndRejectMissingOrUnevenArrays()
    {
        var pairs = new KeyValuesDto { Keys = new[] { "a", "b" }, Values = new[] { "1", "2" } }.AsDictionary();
        Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, pairs);

        Assert.Throws<ArgumentNullException>(() => new KeyValuesDto { Keys = new[] { "a" } }.AsDictionary());
        Assert.Throws<ArgumentException>(() => new KeyValuesDto { Keys = new[] { "a", "b" }, Values = new[] { "1" } }.AsDictionary());
        Assert.Throws<ArgumentException>(() => new KeyValuesDto { Keys = new[] { "a", "a" }, Values = new[] { "1", "2" } }.AsDictionary());
    }

    [Fact]
    public async Task JsonLeavesOutNullsReadsDatesAsUtcAndReportsAnUnreadableResponse()
    {
        var json = new Dated { When = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc) }.Serialize();
        Assert.Equal("{\"When\":\"2024-05-01T10:00:00Z\"}", json);
        Assert.Equal(DateTimeKind.Utc, "{\"When\":\"2024-05-01T12:00:00+02:00\"}".Deserialize<Dated>().When.Kind);
        Assert.Null(((string)null).Deserialize<Dated>());

        using var ok = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Note\":\"n\"}") };
        Assert.Equal("n", (await ok.Deserialize<Dated>()).Note);

        using var bad = new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new StringContent("<html>"),
            RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://orchestrator.test/odata/Folders")
        };
        var error = await Assert.ThrowsAsync<HttpClientApiException>(() => bad.Deserialize<Dated>());
        Assert.Equal(HttpStatusCode.OK, error.StatusCode);
        Assert.Contains("http://orchestrator.test/odata/Folders", error.Message);
    }
}
