using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using Xunit;

namespace Enterprise.Tests.P199;

public class ProjectMigrationAbstractionsTests
{
    [Fact]
    public void ManifestReadFromPackageCutsOverLongStringsAndKeepsNulls()
    {
        var json = $"{{\"project\":{{\"name\":\"{new string('n', 300)}\",\"projectPrefix\":null,\"description\":\"{new string('d', 300)}\"}}}}";

        var manifest = JsonConvert.DeserializeObject<ManifestDto>(json);

        Assert.Equal(new string('n', 255), manifest.ProjectDetails.Name);
        Assert.Null(manifest.ProjectDetails.Prefix);
        Assert.Equal(300, manifest.ProjectDetails.Description.Length);
    }

    [Fact]
    public void MissingSourcesFallBackToTheirDefaults()
    {
        Assert.Equal(AttachmentSource.LocalStorageProvider, JsonConvert.DeserializeObject<AttachmentDto>("{\"fileName\":\"a.txt\"}").Source);
        Assert.Equal(Source.Manual, JsonConvert.DeserializeObject<TestSetDto>("{\"name\":\"set\"}").Source);
    }

    [Fact]
    public void DtoToStringIsSingleLineJsonThatReadsBack()
    {
        var project = new ProjectDto { Name = "Demo", Prefix = "DM", Description = "line1\nline2" };

        var text = project.ToString();

        Assert.DoesNotContain("\n", text);
        var back = JsonConvert.DeserializeObject<ProjectDto>(text);
        Assert.Equal(("Demo", "DM", "line1\nline2"), (back.Name, back.Prefix, back.Description));
    }

    [Fact]
    public void JobToStringPrintsNullPartsAsEmpty()
    {
        var job = new ProjectMigrationJobDto { Id = Guid.NewGuid(), Created = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), Options = JObject.Parse("{ \"a\" : 1 }") };

        var text = job.ToString();

        Assert.Contains($"JobId: {job.Id}", text);
        Assert.Contains("Created: 2024-01-02T03:04:05.0000000Z", text);
        Assert.Contains("Updated: " + Environment.NewLine, text);
        Assert.Contains("Options: {\"a\":1}", text);
        Assert.Contains("ProjectDetails: " + Environment.NewLine, text);
    }

    [Fact]
    public void IntroducedInWithoutVersionLeavesVersionOpen()
    {
        var unversioned = typeof(TestSetDto).GetCustomAttribute<IntroducedInAttribute>();
        var versioned = typeof(ProjectDto).GetCustomAttribute<IntroducedInAttribute>();

        Assert.Null(unversioned.Version);
        Assert.Equal(new Version(1, 0, 0), versioned.Version);
    }
}
