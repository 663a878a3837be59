using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Models.Request;
using Xunit;

namespace Enterprise.Tests.P066;

public class SolutionJobsTests
{
    [Fact]
    public async Task CreateProject_AddsTheProjectArtefactsAndListsThemAsEntities()
    {
        using var host = new ResourceBuilderHost();
        var solutionKey = Guid.NewGuid();
        var builder = await host.OpenAsync(solutionKey);
        var projectKey = Guid.NewGuid();

        await builder.CreateProjectAsync(new ProjectCreateModel { Name = "Invoices", Type = "process", ProjectKey = projectKey, SolutionName = "Finance" });

        var entities = await builder.GetArtefactResourcesForProjectAsync(projectKey);
        Assert.Contains(entities.Resources, r => r.Kind == "process" && r.Name == "Invoices");
        Assert.True(host.Storage(solutionKey).Files.ContainsKey("solutionResourcesDefinition.json"));
    }
}
