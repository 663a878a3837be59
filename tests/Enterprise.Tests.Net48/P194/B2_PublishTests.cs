using System;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using Moq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Publish;
using UiPath.Studio.Plugin.Workflow.Publish.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.ProjectPackager.Publish.Models;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The publish wizard's pages: the package page (name, version, pre-release flag, name history)
    /// and the template page (what it checks and what it writes back on save).
    /// </summary>
    public class B2_PublishTests
    {
        private static (TemplateInfoViewModel Page, Mock<IWorkflowProjectModel> Project, ProjectPublishSettings Settings) TemplatePage()
        {
            var project = new Mock<IWorkflowProjectModel>();
            project.SetupGet(p => p.DisplayName).Returns("Invoices");
            project.SetupProperty(p => p.Description, "Reads invoices");
            project.SetupGet(p => p.TemplateProjectData).Returns(new TemplateProjectData());
            project.SetupGet(p => p.PublishData).Returns(new PublishData());
            var paths = new Mock<IPathConstants>();
            paths.SetupGet(p => p.CustomProjectTemplatesFolder).Returns(@"C:\Templates");
            var settings = new ProjectPublishSettings();
            var context = new PublishContext(project.Object, settings, new PublishUiSettings(), new MockFileSystem());
            var page = new TemplateInfoViewModel(context, null, null, null,
                new Mock<IPublishSettingsHistoryService>().Object, new MockFileSystem(), paths.Object);
            return (page, project, settings);
        }

        [Fact]
        public void The_template_page_starts_from_the_project_and_needs_a_name_and_a_remote_icon_address_if_any()
        {
            var (page, _, _) = TemplatePage();
            Assert.Equal("Invoices", page.TemplateName);
            Assert.Equal("Invoices", page.DefaultProjectName);
            Assert.Equal("Reads invoices", page.DefaultProjectDescription);

            page.TemplateName = string.Empty;
            Assert.False(page.CanSave());
            page.TemplateName = "Invoice template";
            Assert.True(page.CanSave());

            page.TemplateIconUrl = "icon.png";
            Assert.NotEmpty(page.GetErrors(nameof(page.TemplateIconUrl)).Cast<object>());
            page.TemplateIconUrl = "file:///C:/icons/icon.png";
            Assert.False(page.CanSave());
            page.TemplateIconUrl = "https://example.org/icon.png";
            Assert.True(page.CanSave());
        }

        [Fact]
        public void Saving_the_template_page_writes_the_template_data_and_renames_the_project_only_for_a_new_name()
        {
            var (page, project, settings) = TemplatePage();
            page.DefaultProjectName = "MyInvoices";
            page.TemplateDescription = "Invoice processing";
            page.TemplateIconUrl = "https://example.org/icon.png";

            page.Save();

            project.Verify(p => p.Rename(It.IsAny<string>()), Times.Never);
            Assert.Equal("MyInvoices", project.Object.TemplateProjectData.DefaultProjectName);
            Assert.Equal("Invoices", settings.PackageTitle);
            Assert.Equal("Invoice processing", settings.PackageDescription);
            Assert.Equal("Invoice processing", project.Object.Description);
            Assert.Equal(new Uri("https://example.org/icon.png"), project.Object.PublishData.IconUrl);

            page.TemplateName = "Invoice template";
            page.Save();

            project.Verify(p => p.Rename("Invoice template"), Times.Once);
        }

        private static (PackagePropertiesViewModel Page, ProjectPublishSettings Settings, Mock<IPackagePropertiesHistoryService> History) PackagePage(string version)
        {
            var settings = new ProjectPublishSettings { PackageName = "Invoices", PublishOutputType = PublishOutputType.Library };
            ProjectVersion.TryParse(version, out var newVersion);
            settings.NewVersion = newVersion;
            var history = new Mock<IPackagePropertiesHistoryService>();
            history.Setup(h => h.GetPackageNames(PublishOutputType.Library)).Returns(new[] { "Invoices", "Orders" });
            var context = new PublishContext(new Mock<IWorkflowProjectModel>().Object, settings, new PublishUiSettings(), new MockFileSystem());
            var page = new PackagePropertiesViewModel(context, history.Object, null, null, null);
            return (page, settings, history);
        }

        [Fact]
        public void The_package_page_keeps_the_settings_version_and_its_pre_release_flag_in_step()
        {
            var (page, settings, _) = PackagePage("1.2.3");
            Assert.Equal("1.2.3", page.NewVersion);
            Assert.False(page.IsPreRelease);
            page.IsPreRelease = true;
            Assert.Equal("1.2.3-alpha", page.NewVersion);
            Assert.Equal("1.2.3-alpha", settings.NewVersion.ToString());

            var (betaPage, betaSettings, _) = PackagePage("2.0.0-beta");
            Assert.True(betaPage.IsPreRelease);
            betaPage.IsPreRelease = false;
            Assert.Equal("2.0.0", betaSettings.NewVersion.ToString());
            betaPage.IsPreRelease = true;
            Assert.Equal("2.0.0-beta", betaPage.NewVersion);

            betaPage.NewVersion = "2.1.0";
            Assert.False(betaPage.IsPreRelease);
            betaPage.NewVersion = "two";
            Assert.False(betaPage.IsValid);
            Assert.Equal("2.1.0", betaSettings.NewVersion.ToString());
        }

        [Fact]
        public void The_package_page_checks_the_name_and_keeps_the_names_used_for_the_output_type()
        {
            var (page, settings, history) = PackagePage("1.0.0");
            Assert.Equal(new[] { "Invoices", "Orders" }, page.PackageNameHistory);

            page.PackageName = "Invoices Reader";
            Assert.False(page.IsValid);
            page.PackageName = "Invoices.Reader";
            Assert.True(page.IsValid);
            Assert.Equal("Invoices.Reader", settings.PackageName);

            page.Save();
            page.ClearHistory();

            history.Verify(h => h.AddPackageName("Invoices.Reader", PublishOutputType.Library), Times.Once);
            history.Verify(h => h.ClearPackageNames(PublishOutputType.Library), Times.Once);
            Assert.Empty(page.PackageNameHistory);
        }
    }
}
