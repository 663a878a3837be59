using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Contracts.Persistance;
using UiPath.Studio.Core.Services.Packaging;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Models;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shell.NewItemWizard;
using Xunit;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace Enterprise.Tests.P415
{
    /// <summary>Extract as library: the options dialog, the package install, the deletion of replaced workflows and the execution templates; the new item wizard's choices.</summary>
    public class ExtractAsLibraryTests
    {
        private static ExtractAsLibraryViewModel NewOptions()
            => new ExtractAsLibraryViewModel(new CommandFactory(Mock.Of<IAnalyticsProvider>()), includeTestCases: true, hasGlobalVars: false);

        [Fact]
        public void The_options_dialog_hands_on_the_choices_only_when_confirmed()
        {
            var options = NewOptions();
            options.ReplacingMode = ExtractAsLibraryReplacingMode.ReplaceInvokeActivities;
            Assert.Null(options.ExtractOptions);

            options.OkCommand.Execute(null);

            var chosen = options.ExtractOptions;
            Assert.True(chosen.IncludeTestCases && chosen.PublishAndInstall && chosen.AlterWorkflows && chosen.DeleteReplacedWorkflows && chosen.SetExecutionTemplates);
            Assert.Equal(ExtractAsLibraryReplacingMode.ReplaceInvokeActivities, chosen.ReplacingMode);
            Assert.True(options.DialogResult);
        }

        [Fact]
        public void Clearing_an_option_clears_the_options_that_rest_on_it()
        {
            var options = NewOptions();
            options.AlterWorkflows = false;
            Assert.False(options.DeleteReplacedWorkflows);
            Assert.True(options.SetExecutionTemplates);

            options = NewOptions();
            options.PublishAndInstall = false;
            Assert.False(options.AlterWorkflows || options.DeleteReplacedWorkflows || options.SetExecutionTemplates);
        }

        private static (ExtractAsLibraryInstallService service, List<ProjectPackage> packages) NewInstall(bool? updateResult, bool installedIsValid = true)
        {
            var packages = new List<ProjectPackage> { new ProjectPackage { Id = "Lib", Version = "1.0.0" }, new ProjectPackage { Id = "Other", Version = "2.0.0" } };
            var project = Mock.Of<IProject>(p => p.ReferencedPackages == packages);
            var projectService = Mock.Of<IProjectService>(s => s.CurrentProject == project);
            var update = new Mock<IPackageOperationUpdateService>();
            update.Setup(u => u.TryExecute(It.IsAny<IEnumerable<ProjectPackage>>(), It.IsAny<CancellationToken?>()))
                  .Returns<IEnumerable<ProjectPackage>, CancellationToken?>((requested, _) =>
                  {
                      // The update replaces the project's references with the requested ones.
                      var result = requested.ToList();
                      result.Single(p => p.Id == "Lib").IsValid = installedIsValid;
                      packages.Clear();
                      packages.AddRange(result);
                      return Task.FromResult<(bool?, IEnumerable<ProjectPackage>)>((updateResult, Enumerable.Empty<ProjectPackage>()));
                  });
            var service = new ExtractAsLibraryInstallService(projectService, Mock.Of<IBusyService>(), () => update.Object);
            return (service, packages);
        }

        [Fact]
        public async Task Installing_the_library_replaces_the_older_reference_with_a_build_only_one()
        {
            var (service, packages) = NewInstall(updateResult: true);

            var (installed, package) = await service.InstallLibraryPackage("Lib", "1.1.0");

            Assert.True(installed);
            Assert.Equal("1.1.0", package.Version);
            Assert.Equal(RuntimeBehavior.BuildOnly, package.RuntimeBehavior);
            Assert.Equal(new[] { "Other", "Lib" }, packages.Select(p => p.Id));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public async Task An_update_that_fails_or_leaves_the_package_invalid_is_no_install(bool? updateResult, bool installedIsValid)
        {
            var (service, _) = NewInstall(updateResult, installedIsValid);

            var (installed, _) = await service.InstallLibraryPackage("Lib", "1.1.0");

            Assert.False(installed);
        }

        /// <summary>
        /// A project whose mock source invokes A, where A and B invoke each other and nothing invokes Old; the reference
        /// query answers from that map (or fails) and counts its rounds.
        /// </summary>
        private static async Task<(List<string> deleted, int rounds)> DeleteReplaced(bool queryFails)
        {
            var dir = Path.Combine(Path.GetTempPath(), "p415", "Proj");
            var fs = new MockFileSystem();
            foreach (var name in new[] { "Source.xaml", "A.xaml", "B.xaml", "Old.xaml" })
            {
                fs.AddFile(Path.Combine(dir, name), new MockFileData("<Activity />"));
            }

            var invokes = new Dictionary<string, string> { ["Source.xaml"] = "A.xaml", ["A.xaml"] = "B.xaml", ["B.xaml"] = "A.xaml" };
            var rounds = 0;
            var query = new Mock<IDataBaseQueryService>();
            query.Setup(q => q.Query(It.IsAny<QueryReferencedFilesArgs>(), It.IsAny<DataBaseServiceCallArgs<QueryReferencedFilesResult>>()))
                 .Returns<QueryReferencedFilesArgs, DataBaseServiceCallArgs<QueryReferencedFilesResult>>((args, call) =>
                 {
                     // A walk that does not end is cut off by a failure after ten rounds.
                     if (queryFails || ++rounds > 10)
                     {
                         throw new InvalidOperationException("The reference index is not available.");
                     }

                     call.OnResultChunkReceived(args.Workflows.Select(w => new QueryReferencedFilesResult { References = new[] { new ReferencedFile { ReferencedFileName = invokes[Path.GetFileName(w)] } } }).ToList());
                     return Task.CompletedTask;
                 });
            var deleted = new List<string>();
            var strategy = new Mock<IFileOperationsStrategy>();
            strategy.Setup(s => s.DeleteAsync(It.IsAny<string>())).Callback<string>(p => deleted.Add(Path.GetFileName(p))).Returns(Task.CompletedTask);
            var mocks = new Mock<IMockingSettingsReader>();
            mocks.Setup(m => m.GetMockSourcesPaths()).Returns(new[] { "Source.xaml" });
            mocks.Setup(m => m.HasMocks(It.Is<string>(p => p.EndsWith("Source.xaml")))).Returns(true);
            var project = Mock.Of<IWorkflowProjectModel>(p => p.Directory == dir);
            var service = new ExtractAsLibraryDeleteWorkflowsService(
                fs, Mock.Of<IProjectService>(s => s.CurrentProject == project), Mock.Of<IDocumentService>(),
                Mock.Of<IFileOperationsStrategyRepository>(r => r.GetStrategy(It.IsAny<string>()) == strategy.Object),
                mocks.Object, Mock.Of<IProjectUIService>(), query.Object, Mock.Of<IBusyService>());

            await service.DeleteReplacedWorkflows(new HashSet<string>());
            return (deleted, rounds);
        }

        [Fact]
        public async Task Deleting_replaced_workflows_keeps_what_the_mocks_invoke_and_deletes_nothing_when_that_is_unknown()
        {
            // The cycle between A and B ends once no new workflow turns up.
            var (deleted, rounds) = await DeleteReplaced(queryFails: false);
            Assert.Equal(new[] { "Old.xaml" }, deleted);
            Assert.Equal(3, rounds);

            (deleted, _) = await DeleteReplaced(queryFails: true);
            Assert.Empty(deleted);
        }

        [Fact]
        public async Task Workflows_get_the_library_template_generated_from_their_local_one()
        {
            var project = Mock.Of<IWorkflowProjectModel>(p => p.TargetFramework == TargetFramework.Windows);
            var metadata = new Mock<IExecutionTemplateMetadataService>();
            metadata.Setup(m => m.GetWorkflowsWithLocalExecutionTemplate()).Returns(new[]
            {
                ("Main.xaml", "Templates/Run Twice.xaml"),
                ("Other.xaml", "Templates/Unknown.xaml"),
            });
            IReadOnlyCollection<(string filePath, ExecutionTemplateModel template)> assigned = null;
            metadata.Setup(m => m.SetExecutionTemplateForWorkflows(It.IsAny<IReadOnlyCollection<(string, ExecutionTemplateModel)>>()))
                    .Callback<IReadOnlyCollection<(string, ExecutionTemplateModel)>>(a => assigned = a)
                    .Returns(Task.CompletedTask);
            var matching = new ExecutionTemplateModel { TemplatePath = "lib/Templates/Run Twice.xaml;my.lib.Templates.Run_Twice" };
            var package = new ProjectPackage { Id = "My.Lib" };
            var templates = Mock.Of<IExecutionTemplateService>(t => t.GetPackageTemplates(package, TargetFramework.Windows) == new[]
            {
                new ExecutionTemplateModel { TemplatePath = "My.Lib.Templates.Unknown2" }, matching
            });
            var service = new ExtractAsLibraryExecutionTemplatesService(Mock.Of<IProjectService>(s => s.CurrentProject == project), metadata.Object, templates);

            await service.ReplaceWithPackageTemplates("My.Lib", package);

            var (filePath, template) = Assert.Single(assigned);
            Assert.Equal("Main.xaml", filePath);
            Assert.Same(matching, template);
        }

        [Fact]
        public async Task Without_workflows_on_local_templates_nothing_is_assigned()
        {
            var metadata = new Mock<IExecutionTemplateMetadataService>();
            metadata.Setup(m => m.GetWorkflowsWithLocalExecutionTemplate()).Returns(Enumerable.Empty<(string, string)>());
            var service = new ExtractAsLibraryExecutionTemplatesService(Mock.Of<IProjectService>(), metadata.Object, Mock.Of<IExecutionTemplateService>());

            await service.ReplaceWithPackageTemplates("My.Lib", new ProjectPackage { Id = "My.Lib" });

            metadata.Verify(m => m.SetExecutionTemplateForWorkflows(It.IsAny<IReadOnlyCollection<(string, ExecutionTemplateModel)>>()), Times.Never);
        }

        [Fact]
        public void The_wizard_offers_the_supported_frameworks_in_a_fixed_order()
        {
            var choices = NewItemWizardTargetFrameworkBuilder.GetTargetFrameworks(new[] { TargetFramework.Legacy, TargetFramework.Windows });

            Assert.Equal(new List<TargetFramework> { TargetFramework.Windows, TargetFramework.Legacy }, choices.Select(c => c.Value).ToList());
            Assert.All(choices, c => Assert.False(string.IsNullOrEmpty(c.DisplayName)));
            Assert.Empty(NewItemWizardTargetFrameworkBuilder.GetTargetFrameworks(new TargetFramework[0]));
        }
    }

    /// <summary>The project's settings and package tree, as handed to the project process.</summary>
    public class ProjectWrapperDataTests
    {
        private static IProjectItem Item(string name, ProjectItemType type, params IProjectItem[] children)
        {
            var item = new Mock<IProjectItem>();
            item.SetupGet(i => i.Name).Returns(name);
            item.SetupGet(i => i.ProjectItemType).Returns(type);
            item.Setup(i => i.GetChildren(It.IsAny<bool>())).Returns(children);
            return item.Object;
        }

        [Fact]
        public void The_dependency_tree_is_flattened_by_package_id_and_unknown_packages_are_left_out()
        {
            var dependencies = Item("Dependencies", ProjectItemType.ReferenceRootCollection,
                Item("A", ProjectItemType.Dependency, Item("B", ProjectItemType.Dependency), Item("Gone", ProjectItemType.Dependency)),
                Item("B", ProjectItemType.Dependency));
            var project = new Mock<IWorkflowProjectModel> { DefaultValue = DefaultValue.Mock };
            project.SetupGet(p => p.Root).Returns(Item("Root", ProjectItemType.Root, Item("Main.xaml", ProjectItemType.File), dependencies));
            project.SetupGet(p => p.ReferencedPackages).Returns(new[] { new ProjectPackage { Id = "A" }, new ProjectPackage { Id = "B" } });
            project.SetupGet(p => p.AllPackages).Returns(project.Object.ReferencedPackages);
            project.SetupGet(p => p.DisplayName).Returns("Proc");

            var data = ProjectWrapperDataFactory.Wrap(project.Object);

            Assert.Equal("Proc", data.Name);
            Assert.Equal(new[] { "A", "B" }, data.Dependencies.Packages.Select(p => p.Id));
            Assert.Equal(new[] { "A", "B" }, data.Dependencies.Dependencies);
            Assert.Equal(new[] { "B" }, data.Dependencies.DependencyMap["A"].Dependencies);
            Assert.Empty(data.Dependencies.DependencyMap["B"].Dependencies);
            Assert.False(data.Dependencies.DependencyMap.ContainsKey("Gone"));
        }
    }
}
