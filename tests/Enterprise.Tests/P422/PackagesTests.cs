using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.Metadata.Arguments;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using Xunit;

namespace Enterprise.Tests.P422;

public class PackagesTests
{
    private static readonly Guid EntryA = Guid.Parse("11111111-1111-1111-1111-111111111111");
    private static readonly Guid EntryB = Guid.Parse("22222222-2222-2222-2222-222222222222");

    private static string Project(string outputType = "Process", Guid? second = null, string input = "[{\"name\":\"in1\",\"type\":\"System.Int32, mscorlib, Version=4.0.0.0\",\"required\":true,\"hasDefault\":false}]") => $$"""
        {
          "name": "Invoices",
          "arguments": { "input": {{input}}, "output": [] },
          "designOptions": { "outputType": "{{outputType}}", "projectProfile": "Developement",
            "fileInfoCollection": [ { "fileName": "Main.xaml", "dataVariationFilePath": "\\Tests\\data.json" } ] },
          "runtimeOptions": { "requiresUserInteraction": true },
          "entryPoints": [
            { "filePath": "Main.xaml", "uniqueId": "{{EntryA}}", "input": [{"name":"in1","type":"System.String, mscorlib, Version=4.0.0.0","required":false,"hasDefault":false}], "output": [] }
            {{(second == null ? "" : $$""", { "filePath": "Other.xaml", "uniqueId": "{{second}}", "input": [], "output": [] }""")}}
          ]
        }
        """;

    [Fact]
    public async Task An_uploaded_process_is_stored_in_the_folder_or_tenant_feed_with_its_metadata_and_audited()
    {
        using var host = new PackagesTestHost();
        var feed = host.AddFeed("Processes", FeedType.Processes);
        var manager = host.Resolve<IProcessPackagesManager>();

        var key = await host.Request(() => manager.UploadPackageAsync(TestPackageFile.Write("Invoices:1.0.0", Project()), null));

        Assert.Equal(new PackageKey("invoices", "1.0.0"), key);
        Assert.Single(host.PackagesOf(feed.Id).Items);
        var metadata = host.Metadata.Rows.Single();
        Assert.Equal((feed.Id, "Invoices", "1.0.0", ProjectType.Workflow), (metadata.FeedId, metadata.Identifier, metadata.Version, metadata.ProjectType));
        Assert.True(metadata.RequiresUserInteraction);
        Assert.Contains("\"in1\"", metadata.InputArguments);
        Assert.Null(metadata.OutputArguments);
        var entryPoint = host.EntryPoints.Rows.Single();
        Assert.Equal((EntryA, "Main.xaml", metadata.Id), (entryPoint.UniqueId, entryPoint.Path, entryPoint.PackageMetadataId));
        var audit = host.Auditor.Entries.Single();
        Assert.Equal((UiPath.Orchestrator.DataContracts.AuditAction.Create, "Invoices"), (audit.Action, (string)audit.Values["Id"]));
        Assert.Equal("Invoices", host.Auditor.Info.DisplayName);

        var arguments = await host.Request(() => host.Resolve<IPackageMetadataManager>().GetArgumentsAsync(key));
        Assert.Contains("\"in1\"", arguments.Input);
        await Assert.ThrowsAsync<BusinessConflictException>(() => host.Request(() => host.Resolve<IPackageMetadataManager>().SetArgumentsAsync(key, new ArgumentMetadata(), overwrite: false)));
    }

    [Fact]
    public async Task An_upload_that_changes_the_project_type_or_reuses_an_entry_point_id_is_refused_before_it_is_stored()
    {
        using var host = new PackagesTestHost();
        var feed = host.AddFeed("Processes", FeedType.Processes);
        var manager = host.Resolve<IProcessPackagesManager>();
        await host.Request(() => manager.UploadPackageAsync(TestPackageFile.Write("Invoices:1.0.0", Project()), feed.Id));

        var changed = await Assert.ThrowsAsync<BadRequestException>(() => host.Request(() => manager.UploadPackageAsync(TestPackageFile.Write("Invoices:2.0.0", Project("Library")), feed.Id)));
        Assert.Equal(UiPath.Orchestrator.Resources.Enums.ErrorCode.ProjectTypeCannotBeChanged, changed.Code);
        var reused = await Assert.ThrowsAsync<BadRequestException>(() => host.Request(() => manager.UploadPackageAsync(TestPackageFile.Write("Payroll:1.0.0", Project("Tests")), feed.Id)));
        Assert.Equal(UiPath.Orchestrator.Resources.Enums.ErrorCode.UniqueIdOfEntryPointAlreadyUsed, reused.Code);
        Assert.Single(host.PackagesOf(feed.Id).Items);

        // A package without a project file is stored without metadata.
        await host.Request(() => manager.UploadPackageAsync(TestPackageFile.Write("Plain:1.0.0"), feed.Id));
        Assert.Equal(2, host.PackagesOf(feed.Id).Items.Count);
        Assert.Single(host.Metadata.Rows);
    }

    [Fact]
    public async Task A_package_whose_records_fail_is_taken_out_of_the_feed_again()
    {
        using var host = new PackagesTestHost();
        var feed = host.AddFeed("Processes", FeedType.Processes);
        host.EntryPoints.BulkInsertFails = true;

        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => host.Resolve<IProcessPackagesManager>().UploadPackageAsync(TestPackageFile.Write("Invoices:1.0.0", Project()), feed.Id)));
        Assert.Empty(host.PackagesOf(feed.Id).Items);
        Assert.Empty(host.Auditor.Entries);
    }

    [Fact]
    public async Task A_package_whose_upload_event_handler_fails_is_taken_out_of_the_feed_again()
    {
        using var host = new PackagesTestHost();
        var feed = host.AddFeed("Processes", FeedType.Processes);
        using var handler = host.Resolve<Abp.Events.Bus.IEventBus>().Register<PackageUploadedEventData>(e => { if (e.Feed.Id == feed.Id) throw new InvalidOperationException(); });

        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Request(() => host.Resolve<IProcessPackagesManager>().UploadPackageAsync(TestPackageFile.Write("Invoices:1.0.0", Project()), feed.Id)));
        Assert.Empty(host.PackagesOf(feed.Id).Items);
    }

    [Fact]
    public async Task Library_uploads_go_to_the_libraries_feed_and_downloads_only_come_from_internal_feeds()
    {
        using var host = new PackagesTestHost();
        var libraries = host.AddFeed("Libraries", FeedType.Library);
        var external = host.AddFeed("Ext", FeedType.Processes, 1, f => { f.IsExternal = true; f.ExternalUrl = "https://ext.example/"; f.AuthenticationType = FeedAuthenticationType.ApiKey; });

        var key = await host.Request(() => host.Resolve<ILibraryPackagesManager>().UploadPackageAsync(TestPackageFile.Write("Utils:1.2.0", Project()), external.Id));
        Assert.Single(host.PackagesOf(libraries.Id).Items);
        Assert.Equal(ProjectType.Library, host.Metadata.Rows.Single().ProjectType);

        var processes = host.Resolve<IProcessPackagesManager>();
        await Assert.ThrowsAsync<LocalizedException>(() => host.Request(() => processes.ValidateDownloadPackageAsync(key, external.Id)));
        await Assert.ThrowsAsync<NotFoundException>(() => host.Request(() => processes.ValidateDownloadPackageAsync(key, null)));
        await Assert.ThrowsAsync<BadRequestException>(() => host.Request(() => processes.ValidateDownloadPackageAsync(key, libraries.Id).ContinueWith(t => t.IsCompletedSuccessfully ? throw new BadRequestException(default, "exists") : t).Unwrap()));
    }

    [Fact]
    public void Project_metadata_is_read_and_checked_with_its_test_data()
    {
        using var host = new PackagesTestHost();
        var extractor = host.Resolve<IPackageMetadataExtractor>();

        var project = extractor.TryExtract(TestPackageFile.Of("A:1.0.0", Project(), new Dictionary<string, string> { ["Tests\\data.json"] = "{\"rows\":1}" }));
        Assert.Equal("{\"rows\":1}", project.EntryPointsInfo.Single().DataVariationContent);
        Assert.Equal("Developement", project.ProjectProfile);
        Assert.Equal(ProjectType.Workflow, project.ProjectType);
        Assert.Null(extractor.TryExtract(TestPackageFile.Of("A:1.0.0", null)));

        Assert.Throws<BadRequestException>(() => extractor.TryExtract(TestPackageFile.Of("A:1.0.0", "{ not json")));
        Assert.Throws<BadRequestException>(() => extractor.TryExtract(TestPackageFile.Of("A:1.0.0", Project(second: EntryA))));
        Assert.Throws<BadRequestException>(() => extractor.TryExtract(TestPackageFile.Of("A:1.0.0", Project(input: "{\"not\":\"a list\"}"))));
        Assert.Throws<BadRequestException>(() => extractor.TryExtract(TestPackageFile.Of("A:1.0.0", Project(), new Dictionary<string, string> { ["Tests\\data.json"] = new string('x', 40001) })));
        Assert.Throws<BadRequestException>(() => extractor.TryExtract(TestPackageFile.Of("A:1.0.0", "{\"designOptions\":{\"outputType\":\"Process\"}}")));
        Assert.NotNull(extractor.TryExtract(TestPackageFile.Of("A:1.0.0", "{\"designOptions\":{\"outputType\":\"Library\"}}")));
    }

    [Fact]
    public void Argument_values_are_read_checked_against_their_definitions_merged_and_written()
    {
        using var host = new PackagesTestHost();
        var helper = host.Resolve<IArgumentsHelper>();
        var definitions = helper.ExtractInputDefinitions(new ArgumentMetadata
        {
            Input = "[{\"name\":\"count\",\"type\":\"System.Int32, mscorlib, Version=4.0.0.0\",\"required\":true,\"hasDefault\":false},{\"name\":\"note\",\"type\":\"System.String, mscorlib, Version=4.0.0.0\",\"required\":true,\"hasDefault\":true}]",
        }).ToList();

        var values = helper.ExtractValues("{\"count\":\"12\"}").ToList();
        helper.ValidateValues(definitions, values, ArgumentValidationModes.Type | ArgumentValidationModes.Value);
        Assert.Equal(12, values.Single().Value);
        Assert.Throws<BadRequestException>(() => helper.ValidateValues(definitions, helper.ExtractValues("{\"count\":\"many\"}"), ArgumentValidationModes.Type));
        Assert.Throws<BadRequestException>(() => helper.ValidateValues(definitions, helper.ExtractValues("{}"), ArgumentValidationModes.Value));
        Assert.Throws<BadRequestException>(() => helper.ExtractValues("[1,2]"));
        Assert.Throws<BadRequestException>(() => helper.ExtractInputDefinitions(new ArgumentMetadata { Input = "{\"a\":1}" }));
        Assert.Empty(helper.ExtractOutputDefinitions(null));

        var merged = helper.MergeValues(values, helper.ExtractValues("{\"count\":1,\"note\":\"n\",\"empty\":null}")).ToList();
        Assert.Equal("{\"count\":12,\"note\":\"n\"}", helper.SerializeValues(merged));
        Assert.Null(helper.SerializeValues(helper.ExtractValues("{\"a\":null}")));
    }

    private sealed class PackageDto
    {
        public string Key { get; set; }

        public string Title { get; set; }
    }

    private sealed class PackageDtoProfile : Profile
    {
        public PackageDtoProfile() => CreateMap<Package, PackageDto>().ForMember(x => x.Key, o => o.MapFrom(p => p.Id)).ReverseMap();
    }

    [Fact]
    public async Task A_query_written_over_the_listed_packages_runs_over_a_feeds_packages()
    {
        var mapper = new MapperConfiguration(c => c.AddProfile<PackageDtoProfile>()).CreateMapper();
        var factory = new PackageQueryFilterFactory(mapper);
        var filter = factory.Create<PackageDto>(
            q => ((IQueryable<PackageDto>)q).Where(x => x.Title.StartsWith("In")).OrderByDescending(x => x.Key),
            q => ((IQueryable<PackageDto>)q).Where(x => x.Title.StartsWith("In")));
        var packages = new MemoryPackages();
        packages.Items.AddRange(new[]
        {
            new Package { Id = "a", Version = "1.0", Title = "Invoices" },
            new Package { Id = "c", Version = "1.0", Title = "Inventory" },
            new Package { Id = "b", Version = "1.0", Title = "Payroll" },
        });

        var page = await packages.GetAllAsync(filter);

        Assert.Equal(new[] { "c", "a" }, page.Select(x => x.Id));
        Assert.Equal(2, filter.CountExpression.Compile()(packages.Items.AsQueryable()).Count());
        Assert.Null(factory.Create<PackageDto>(q => q).CountExpression);
    }

    [Fact]
    public async Task Installed_packages_are_reported_up_to_date_behind_or_deleted()
    {
        var packages = new MemoryPackages();
        packages.Items.AddRange(new[]
        {
            new Package { Id = "a", Version = "1.0" }, new Package { Id = "a", Version = "2.0" },
            new Package { Id = "b", Version = "3.0" },
        });

        var statuses = await packages.GetStatusesAsync(new List<PackageKey>
        {
            new("a", "2.0"), new("a", "1.0"), new("b", "1.0"), new("gone", "1.0"), new("a", "2.0"),
        }, CancellationToken.None);

        Assert.Equal(
            new[] { ("a:2.0", "a:2.0", false), ("a:1.0", "a:2.0", false), ("b:1.0", "b:3.0", true) },
            statuses.Select(x => (x.CurrentKey.ToString(), x.LatestKey?.ToString(), x.IsDeleted)));
        Assert.Empty(await packages.GetStatusesAsync(null, CancellationToken.None));
        Assert.Throws<FormatException>(() => PackageKey.Parse("no-version"));
    }
}
