using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using Xunit;
using Tm = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace Enterprise.Tests.P125;

/// <summary>
/// The export and import jobs through their background task handlers, each step as the handler
/// lines them up: an export of a project becomes a package of object files and a manifest, and
/// that package imported into another project creates its objects there under new ids.
/// </summary>
public sealed class MigrationJobTests : IDisposable
{
    private readonly MigrationJobHost _host = new();
    private readonly Guid _source;
    private readonly Guid _case1 = Guid.NewGuid(), _case2 = Guid.NewGuid(), _case3 = Guid.NewGuid();
    private readonly Guid _requirement = Guid.NewGuid(), _testSet = Guid.NewGuid();

    public MigrationJobTests()
    {
        _source = _host.AddProject("Shop", "SHP");
        var store = _host.Store;
        foreach (var (id, name) in new[] { (_case1, "Login"), (_case2, "Logout"), (_case3, "Pay") })
            store.Add(new Tm.TestCaseDto { Id = id, Name = name, ProjectId = _source, ObjKey = "SHP:" + name, AutomationId = Guid.NewGuid() });
        store.Add(new Tm.TestStepDto { Id = Guid.NewGuid(), TestCaseId = _case1, OrderNo = 1, Description = "open the page", ExpectedResult = "a form" });
        store.Add(new Tm.RequirementDto { Id = _requirement, Name = "Sign in", ProjectId = _source, ObjKey = "SHP:R1" });
        store.Add(new Tm.TestSetDto { Id = _testSet, Name = "Smoke", ProjectId = _source, ObjKey = "SHP:S1" });
        store.Add(new Tm.RequirementTestCaseAssignmentDto { RequirementId = _requirement, TestCaseId = _case1 });
        store.Add(new Tm.TestSetTestCaseAssignmentDto { TestSetId = _testSet, TestCaseId = _case2 });
        store.Add(new Tm.ObjectLabelDto { Id = Guid.NewGuid(), ObjectId = _case1, ObjectType = ObjectType.TestCase, ProjectId = _source, Name = "smoke" });
        store.Add(new Tm.CustomFieldValueDto { Id = Guid.NewGuid(), ObjectId = _testSet, ObjectType = ObjectType.TestSet, Name = "Owner", Value = "QA" });
    }

    public void Dispose() => _host.Dispose();

    private static ProjectExportJobOptionsDto ExportOptions() => new() { ExportAttachments = false };

    private async Task<(ProjectMigrationJobDto Job, string Package)> ExportAsync()
    {
        var job = await _host.CreateJobAsync(MigrationJobType.Export, _source, ExportOptions());
        await _host.RunExportAsync(job);
        job = await _host.GetJobAsync(job.Id);
        Assert.True(job.Status == MigrationJobStatus.Succeeded, job.Details);
        var attachments = await _host.Get<IProjectMigrationAttachmentService>().GetProjectMigrationAttachmentsAsync(new ProjectMigrationAttachmentRequestModel
        {
            MigrationJobId = job.Id, Types = new List<MigrationAttachmentType> { MigrationAttachmentType.ProjectExport }
        });
        var package = Path.Combine(_host.StorageRoot, "package.tmh");
        var download = await _host.Get<IProjectMigrationAttachmentService>().GetDownloadStreamForIdAsync(Assert.Single(attachments).Id);
        await using (download.Stream)
        await using (var file = File.Create(package))
            await download.Stream.CopyToAsync(file);
        return (job, package);
    }

    private static JObject Entry(ZipArchive zip, string path)
    {
        var entry = zip.Entries.Single(e => e.FullName.Replace('\\', '/') == path);
        using var reader = new StreamReader(entry.Open());
        return JObject.Parse(reader.ReadToEnd());
    }

    [Fact]
    public async Task An_export_job_packs_each_kind_of_object_of_the_project_with_its_manifest()
    {
        var (job, package) = await ExportAsync();

        Assert.Equal(MigrationJobStatus.Succeeded, job.Status);
        using var zip = ZipFile.OpenRead(package);
        // two test cases a file (the batch size), test cases first, then the steps
        Assert.Equal(new[] { "Login", "Logout" }, Entry(zip, "objects/testcases/testcases-1.json")["testCases"].Select(t => (string)t["name"]));
        Assert.Equal("Pay", (string)Entry(zip, "objects/testcases/testcases-2.json")["testCases"].Single()["name"]);
        Assert.Equal("open the page", (string)Entry(zip, "objects/teststeps/teststeps-1.json")["testSteps"].Single()["description"]);
        Assert.Equal("Sign in", (string)Entry(zip, "objects/requirements/requirements-1.json")["requirements"].Single()["name"]);
        Assert.Equal("Smoke", (string)Entry(zip, "objects/testsets/testsets-1.json")["testSets"].Single()["name"]);
        Assert.Equal("smoke", (string)Entry(zip, "objects/objectlabels/objectlabels-testcase-1.json")["objectLabels"].Single()["name"]);
        Assert.Equal("QA", (string)Entry(zip, "objects/customfieldvalues/customfieldvalues-testset-1.json")["customFieldValues"].Single()["value"]);
        Assert.Equal(_case1.ToString(), (string)Entry(zip, "objects/requirementtestcaseassignments/requirementtestcaseassignments-0.json")["requirementTestCaseAssignments"].Single()["testCaseId"]);
        Assert.Equal(_case2.ToString(), (string)Entry(zip, "objects/testsettestcaseassignments/testsettestcaseassignments-0.json")["testSetTestCaseAssignments"].Single()["testCaseId"]);
        var manifest = Entry(zip, "manifest.json");
        Assert.Equal("Shop", (string)manifest["project"]["name"]);
        Assert.Equal(3, (int)manifest["objectCountDetails"]["testCases"]);
        // the job keeps the manifest and the link of the package that the notification names
        Assert.Equal(3, job.ObjectCountDetails.TestCases);
        Assert.StartsWith("http://tm.local/projects/download?pid=" + _source, job.Details);
        Assert.Contains(_host.Store.Created, c => c.Method == "PublishNotificationAsync");
        Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), $"TMH-{job.Id}", "objects")));
    }

    [Fact]
    public async Task A_project_whose_name_holds_a_slash_is_exported()
    {
        _host.Store.Of<Tm.ProjectDto>().Single(p => p.Id == _source).Name = "Shop/Web";

        var (_, package) = await ExportAsync();

        using var zip = ZipFile.OpenRead(package);
        Assert.Equal("Shop/Web", (string)Entry(zip, "manifest.json")["project"]["name"]);
    }

    [Fact]
    public async Task An_export_job_is_still_running_once_its_test_steps_are_written()
    {
        var job = await _host.CreateJobAsync(MigrationJobType.Export, _source, ExportOptions());
        var context = new ProjectMigrationBackgroundTaskContext
        {
            MigrationJobTempDirectory = Path.Combine(_host.StorageRoot, "run"),
            Manifest = new ManifestDto { ObjectCountDetails = new ObjectCountsDto(), SchemaVersion = "1.0.0" },
        };

        await _host.Get<IProjectMigrationProcessor<ExportTestStepsProcessor>>().Process(job, context);

        // more steps follow (requirements, manifest, package), so the job is not completed yet
        Assert.Equal(1, context.Manifest.ObjectCountDetails.TestSteps);
        Assert.Equal(MigrationJobStatus.InProgress, (await _host.GetJobAsync(job.Id)).Status);
    }

    private async Task<ProjectMigrationJobDto> ImportAsync(string package, Guid target, MigrationJobType type = MigrationJobType.Import)
    {
        var job = await _host.CreateJobAsync(type, target, new ProjectImportJobOptionsDto(),
            new ManifestDto { PackageName = "shop.tmh", SchemaVersion = "1.0.0", ProjectDetails = new ProjectDto { Name = "Shop", Prefix = "SHP" } });
        if (package != null)
        {
            // the upload of the package to the job, as the attachment controller stores it
            await using var stream = File.OpenRead(package);
            await _host.Get<IProjectMigrationAttachmentService>().AddAsync(new CreateProjectMigrationAttachment
            {
                Stream = stream, FileName = "shop.tmh", FileSize = stream.Length, ProjectMigrationJobId = job.Id, ProjectId = target,
                Type = MigrationAttachmentType.ExportPackage, UserId = _host.UserId,
            });
        }
        await _host.RunImportAsync(job);
        return await _host.GetJobAsync(job.Id);
    }

    [Fact]
    public async Task An_import_job_creates_the_packed_objects_in_the_target_project_joined_by_their_new_ids()
    {
        var (_, package) = await ExportAsync();
        var target = _host.AddProject("Shop copy", "SHC");
        _host.Store.Created.Clear();

        var job = await ImportAsync(package, target);

        Assert.True(job.Status == MigrationJobStatus.Succeeded, job.Details);
        var store = _host.Store;
        var testCases = store.CreatedWith<CreateTestCaseFromProjectImport>().ToList();
        Assert.Equal(new[] { "Login", "Logout", "Pay" }, testCases.Select(t => t.Name));
        Assert.All(testCases, t => Assert.Equal(target, t.ProjectId));
        Assert.Single(store.CreatedWith<CreateRequirement>(), r => r.Name == "Sign in" && r.ProjectId == target);
        Assert.Single(store.CreatedWith<CreateTestSet>(), t => t.Name == "Smoke" && t.ProjectId == target);
        Assert.Single(store.CreatedWith<CreateTestStep>(), s => s.Description == "open the page");
        Assert.Single(store.CreatedWith<CreateObjectLabel>(), l => l.Label == "smoke");
        Assert.Single(store.CreatedWith<CreateCustomFieldValue>(), v => v.Value == "QA" && v.ObjectId != _testSet && v.ObjectId != Guid.Empty);
        Assert.Single(store.CreatedWith<AssignTestCasesToRequirement>());
        Assert.Single(store.CreatedWith<AssignTestCasesToTestSet>());
        Assert.Contains(store.Created, c => c.Method == "PublishNotificationAsync");
        // the old ids of the package are not carried over
        Assert.DoesNotContain(store.CreatedWith<CreateTestStep>(), s => s.TestCaseId == _case1);
    }

    [Fact]
    public async Task A_job_of_a_tenant_that_is_gone_is_cancelled_with_its_error_code()
    {
        var job = await _host.CreateJobAsync(MigrationJobType.Export, _source, ExportOptions());
        _host.Tenants.Tenants.Clear();

        await _host.RunExportAsync(job);

        job = await _host.GetJobAsync(job.Id);
        Assert.Equal(MigrationJobStatus.Cancelled, job.Status);
        Assert.Contains(ApplicationErrorCode.ProjectMigrationUnknownTenant.ToString(), job.Details);
        Assert.Empty(_host.Store.Created);
    }

    [Fact]
    public async Task A_job_past_its_retries_fails_without_running_its_steps()
    {
        var job = await _host.CreateJobAsync(MigrationJobType.Export, _source, ExportOptions());
        job.RetryCount = 3;

        await _host.RunExportAsync(job);

        job = await _host.GetJobAsync(job.Id);
        Assert.Equal(MigrationJobStatus.Failed, job.Status);
        Assert.Contains("Retry count exceeded", job.Details);
        Assert.Empty(_host.Store.CreatedWith<object>().Where(c => c is not UiPath.TestManagementHub.Notification.Abstractions.Commands.SendNotification));
    }

    [Fact]
    public async Task An_import_job_without_an_uploaded_package_fails_and_says_so()
    {
        var target = _host.AddProject("Empty", "EMP");

        var job = await ImportAsync(null, target);

        Assert.Equal(MigrationJobStatus.Failed, job.Status);
        Assert.False(string.IsNullOrEmpty(job.Details));
        Assert.Empty(_host.Store.CreatedWith<CreateTestCaseFromProjectImport>());
    }
}
