using System.IO;
using System.IO.Abstractions.TestingHelpers;
using Moq;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The project migration dialog: a copy needs a name that no folder beside the project holds; in place needs none.</summary>
    public class C_MigrateProjectTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "c194", "projects");
        private readonly MockFileSystem _files = new MockFileSystem();
        private readonly Mock<ISourceControlInfoService> _sourceControl = new Mock<ISourceControlInfoService>();

        [Fact]
        public void A_copy_is_offered_beside_the_project_under_its_name_and_waits_for_a_name_that_is_free()
        {
            _files.AddDirectory(Path.Combine(Root, "Invoices"));
            var dialog = Dialog();

            dialog.Setup(Project(TargetFramework.Windows), new UiPath.Studio.Contracts.Packaging.ProjectPackage[0]);
            dialog.Validate();

            Assert.False(dialog.OverwriteInitialProject);
            Assert.Equal(Root, dialog.NewRootPath);
            Assert.Equal("Invoices", dialog.NewDisplayName);
            Assert.False(dialog.CanConvert);

            dialog.NewDisplayName = "Invoices Windows";
            dialog.Validate();
            Assert.True(dialog.CanConvert);
        }

        [Fact]
        public void A_versioned_or_portable_project_is_converted_in_place_whatever_the_copy_fields_hold()
        {
            _files.AddDirectory(Path.Combine(Root, "Invoices"));
            var portable = Dialog();
            portable.Setup(Project(TargetFramework.Portable), new UiPath.Studio.Contracts.Packaging.ProjectPackage[0]);
            _sourceControl.Setup(s => s.GetCurrentProjectSourceControlInfo()).Returns(Mock.Of<ISourceControlProviderInfo>());
            var versioned = Dialog();
            versioned.Setup(Project(TargetFramework.Windows), new UiPath.Studio.Contracts.Packaging.ProjectPackage[0]);
            versioned.Validate();

            Assert.True(portable.OverwriteInitialProject);
            Assert.True(versioned.IsVersioned && versioned.OverwriteInitialProject);
            Assert.True(versioned.HasErrors);
            Assert.True(versioned.CanConvert);
        }

        private MigrateProjectViewModel Dialog() => new MigrateProjectViewModel(
            Mock.Of<IProjectMigrationService>(), _sourceControl.Object, Mock.Of<ICommandFactory>(), Mock.Of<IDispatcherService>(),
            Mock.Of<UiPath.Studio.Contracts.Desktop.IMessageBoxService>(), Mock.Of<IDialogService>(), _files, Mock.Of<IAsyncValidator>());

        private static IProject Project(TargetFramework framework)
        {
            var project = new Mock<IProject>();
            project.SetupGet(p => p.TargetFramework).Returns(framework);
            project.SetupGet(p => p.DisplayName).Returns("Invoices");
            project.SetupGet(p => p.Directory).Returns(Path.Combine(Root, "Invoices"));
            project.SetupGet(p => p.Root).Returns(Mock.Of<IProjectItem>(i => i.Location == Path.Combine(Root, "Invoices")));
            return project.Object;
        }
    }
}
