using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Models;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Services;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The project jobs of the plug-in: what a publish checks before it starts, the project's
    /// list of ignored files, and the loading and unloading of a project's domain.
    /// </summary>
    public class B1_ProjectTests
    {
        private static IWorkflowProject Project(string name) => Mock.Of<IWorkflowProject>(p => p.Name == name);

        private static ProjectPublishValidator Validator(bool canEdit, ValidationOperationStatus status, List<ValidationSettings> asked = null)
        {
            var validation = new Mock<IProjectValidationService>();
            validation.Setup(v => v.ValidateProjectAsync(It.IsAny<ValidationSettings>()))
                      .Callback<ValidationSettings>(s => asked?.Add(s))
                      .ReturnsAsync((new ValidationOperationResult(status, null), Enumerable.Empty<IProjectItem>()));
            return new ProjectPublishValidator(validation.Object, Mock.Of<IApplicationStateService>(a => a.CanEditProject() == canEdit));
        }

        [Fact]
        public async Task A_publish_of_an_editable_valid_project_passes_after_the_projects_validation_of_the_asked_weight()
        {
            var asked = new List<ValidationSettings>();

            var result = await Validator(true, ValidationOperationStatus.Succeeded, asked).ValidateAsync(Project("Invoices"), heavy: true, default);

            Assert.Equal(PublishProjectErrors.Success, result);
            Assert.True(Assert.Single(asked).IsHeavyValidation);
        }

        [Theory]
        [InlineData(false, "Invoices", ValidationOperationStatus.Succeeded, PublishProjectErrors.ProjectIsReadOnly)]
        [InlineData(false, "", ValidationOperationStatus.Error, PublishProjectErrors.ProjectIsReadOnly)]
        [InlineData(true, "", ValidationOperationStatus.Succeeded, PublishProjectErrors.ProjectNameIsNullOrEmpty)]
        [InlineData(true, null, ValidationOperationStatus.Succeeded, PublishProjectErrors.ProjectNameIsNullOrEmpty)]
        [InlineData(true, 101, ValidationOperationStatus.Succeeded, PublishProjectErrors.ProjectNameIsTooLong)]
        [InlineData(true, 100, ValidationOperationStatus.Succeeded, PublishProjectErrors.Success)]
        [InlineData(true, "Invoices", ValidationOperationStatus.InvalidProject, PublishProjectErrors.ProjectValidationError)]
        [InlineData(true, "Invoices", ValidationOperationStatus.Error, PublishProjectErrors.ProjectValidationError)]
        [InlineData(true, "Invoices", ValidationOperationStatus.Cancelled, PublishProjectErrors.ProjectValidationCancelled)]
        public async Task A_publish_is_refused_first_for_a_read_only_project_then_for_its_name_then_for_its_validation(
            bool canEdit, object name, ValidationOperationStatus status, PublishProjectErrors expected)
        {
            var projectName = name is int length ? new string('a', length) : (string)name;

            Assert.Equal(expected, await Validator(canEdit, status).ValidateAsync(Project(projectName), false, default));
        }

        [Fact]
        public void The_ignored_files_compare_paths_whatever_their_case_and_separators_and_a_snapshot_tells_a_change()
        {
            var files = new SimpleVirtualFileSystem(new HashSet<string> { @"Data\Input.xlsx", @"Data\Sub\Old.xaml", "Main.xaml" }, new FileSystem());
            files.CreateSnapshot();
            Assert.False(files.HasChangedSinceLastSnapshot());

            files.AddFile(@"MAIN.XAML");
            Assert.False(files.HasChangedSinceLastSnapshot());

            files.RenameFile("Missing.xaml", "New.xaml");
            files.RenameFile("main.xaml", "Start.xaml");
            files.RemoveFolder("Data");

            Assert.False(files.Contains("New.xaml"));
            Assert.True(files.Contains("start.xaml"));
            Assert.False(files.Contains(@"Data\Input.xlsx"));
            Assert.False(files.Contains(@"Data\Sub\Old.xaml"));
            Assert.True(files.HasChangedSinceLastSnapshot());
            files.ClearSnapshot();
            Assert.Null(files.HasChangedSinceLastSnapshot());
        }

        private sealed class Loader
        {
            public readonly Mock<IAppDomainController> Domain = new Mock<IAppDomainController>();
            public readonly Mock<IProjectWrapperProxy> Wrapper = new Mock<IProjectWrapperProxy>();
            public readonly Mock<IFileSystem> FileSystem = new Mock<IFileSystem> { DefaultValue = DefaultValue.Mock };
            public readonly List<string> Events = new List<string>();
            public readonly ProjectLoaderService Service;

            public Loader()
            {
                var dispatcher = new Mock<IDispatcherService>();
                dispatcher.Setup(d => d.Invoke(It.IsAny<Action>(), It.IsAny<bool>())).Callback<Action, bool>((action, _) => action());
                dispatcher.Setup(d => d.InvokeAsync(It.IsAny<Action>())).Callback<Action>(action => action()).Returns(Task.CompletedTask);
                Service = new ProjectLoaderService(
                    Domain.Object, () => null, Mock.Of<IDocumentService>(), Mock.Of<IProjectService>(), Mock.Of<IEntitiesRestoreService>(),
                    dispatcher.Object, Mock.Of<IStatusBarService>(), Mock.Of<IOutputLoggerService>(), Mock.Of<ISecondDomainLoaderService>(),
                    Mock.Of<IWorkflowProjectSettingsPageProviderProxy>(), FileSystem.Object, Mock.Of<IPathConstants>(),
                    Wrapper.Object, Mock.Of<ISettingsProjectOpenBehavior>(), Mock.Of<ITelemetryProvider>());
                Service.ProjectUnloading += (s, e) => Events.Add("unloading");
                Service.ProjectUnloaded += (s, e) => Events.Add("unloaded");
            }
        }

        [Fact]
        public async Task A_project_is_loaded_only_into_a_created_domain()
        {
            var loader = new Loader();

            await Assert.ThrowsAsync<InvalidOperationException>(() => loader.Service.LoadProject(Mock.Of<IWorkflowProjectModel>()));
            Assert.Null(loader.Service.CurrentProject);
        }

        [Fact]
        public void A_failed_unload_is_a_critical_error_and_still_leaves_no_project_the_programs_folder_current_and_the_unload_announced()
        {
            var loader = new Loader();
            var failure = new InvalidOperationException("domain busy");
            loader.Domain.Setup(d => d.UnloadAppDomain()).Throws(failure);

            var error = Assert.Throws<CriticalException>(() => loader.Service.UnloadProjectAndAppDomain());

            Assert.Same(failure, error.InnerException);
            Assert.Null(loader.Service.CurrentProject);
            loader.Wrapper.Verify(w => w.SetCurrentProject(null));
            Mock.Get(loader.FileSystem.Object.Directory).Verify(d => d.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory));
            Assert.Equal(new[] { "unloading", "unloaded" }, loader.Events);
        }

        [Fact]
        public void A_file_set_excluded_from_publishing_is_listed_in_the_ignored_files_and_one_set_included_or_toggled_back_is_not()
        {
            var ignored = new HashSet<string> { @"Tests\Old.xaml" };
            var project = Mock.Of<IWorkflowProjectModel>(p => p.Directory == "/work/p" && p.IgnoredFiles == ignored);
            var publishable = new TogglePublishableService(new FileSystem());

            publishable.SetPublishableStatus(project, "/work/p/Draft.xaml", UiPath.Project.ProjectData.Metadata.EditingStatus.Excluded);
            publishable.SetPublishableStatus(project, "/work/p/Draft.xaml", UiPath.Project.ProjectData.Metadata.EditingStatus.Excluded);
            Assert.Equal(new[] { @"Tests\Old.xaml", "Draft.xaml" }, ignored);

            publishable.SetPublishableStatus(project, "/work/p/Draft.xaml", UiPath.Project.ProjectData.Metadata.EditingStatus.Included);
            publishable.TogglePublishableItem(project, "/work/p/Main.xaml");
            publishable.TogglePublishableItem(project, "/work/p/Tests/Old.xaml");
            Assert.Equal(new[] { "Main.xaml" }, ignored);
        }
    }
}
