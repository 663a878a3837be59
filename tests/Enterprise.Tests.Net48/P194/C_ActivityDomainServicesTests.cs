using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Moq;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The workflow domain's services that the activities' loader and registration read: the
    /// package of an activity's assembly, the types' original designers, and the settings asked of
    /// the shell.
    /// </summary>
    public class C_ActivityDomainServicesTests
    {
        private static ParentDependency Dependency(string id, string folder, params ParentDependency[] dependencies) =>
            new ParentDependency { Package = new ProjectPackage(id, "1.0.0") { FullPath = folder }, PackageDependencies = dependencies };

        [Fact]
        public void The_package_of_an_assembly_is_the_one_whose_folder_holds_it_the_projects_packages_first()
        {
            var dependencies = new[]
            {
                Dependency("Mail", "/nuget/mail/1.0.0", Dependency("Core", "/nuget/core/2.0.0")),
                Dependency("Excel", "/nuget/excel/1.0.0"),
            };
            var helper = new PackageHelperService();

            Assert.Equal("Excel", helper.GetPackageName(dependencies, "/nuget/excel/1.0.0/lib/net461/Excel.dll").Id);
            Assert.Equal("Core", helper.GetPackageName(dependencies, "/nuget/core/2.0.0/lib/Core.dll").Id);
            // A folder that merely starts with the package's folder name is another package's.
            Assert.Null(helper.GetPackageName(dependencies, "/nuget/excel/1.0.0-beta/lib/Excel.dll"));
        }

        [Fact]
        public void A_package_without_a_folder_holds_the_assemblies_it_lists()
        {
            var package = new ParentDependency { Package = new ProjectPackage("Local") { Assemblies = new[] { @"C:\libs\Local.dll" } } };

            Assert.Equal("Local", new PackageHelperService().GetPackageName(new[] { package }, "C:/libs/Local.dll").Id);
            Assert.Null(new PackageHelperService().GetPackageName(new[] { package }, "C:/libs/Other.dll"));
        }

        private class OwnDesigner { }

        private class ReplacingDesigner { }

        [Designer(typeof(OwnDesigner))]
        private class DesignedActivity { }

        [Fact]
        public void The_original_designer_is_the_one_the_type_had_when_registered_not_the_metadatas_replacement()
        {
            var service = new DefaultDesignerService();
            service.RegisterDesigner(typeof(DesignedActivity), null);

            TypeDescriptor.AddAttributes(typeof(DesignedActivity), new DesignerAttribute(typeof(ReplacingDesigner)));

            Assert.Equal(typeof(OwnDesigner).AssemblyQualifiedName, service.GetOriginalDesigner(typeof(DesignedActivity)).DesignerTypeName);
            // A type never registered gives the designer it has now.
            Assert.Equal(typeof(ReplacingDesigner).AssemblyQualifiedName, new DefaultDesignerService().GetOriginalDesigner(typeof(DesignedActivity)).DesignerTypeName);
        }

        [Fact]
        public void Settings_are_asked_of_and_saved_to_the_shell_and_its_notices_raised()
        {
            var settings = new SettingsServiceWrapper();
            // Before the shell connects: defaults, and a save is dropped.
            Assert.NotNull(settings.GetWorkflowPluginSettings());
            Assert.True(settings.GetActivitiesManagerSettings().AllowShowDeveloper);
            settings.SaveWorkflowPluginSetting("HideSequences", true);

            var shell = new Mock<ISettingsServiceWrapperShellEndpoint>();
            var pluginSettings = new UiPath.Studio.Plugin.Workflow.WorkflowPluginSettings { HideSequences = true };
            shell.Setup(s => s.OnWorkflowPluginSettingsRequested()).ReturnsAsync(pluginSettings);
            shell.Setup(s => s.OnActivitiesManagerSettingsRequested()).ReturnsAsync(new ActivitiesManagerSettings { HiddenActivities = new List<string> { "A" } });
            SerializableWorkflowPluginSettingsSaveRequest saved = null;
            shell.Setup(s => s.OnWorkflowPluginSettingsSaveRequested(It.IsAny<SerializableWorkflowPluginSettingsSaveRequest>()))
                .Callback<SerializableWorkflowPluginSettingsSaveRequest>(r => saved = r)
                .ReturnsAsync(new UiPath.Studio.Plugin.Workflow.Contracts.Services.Void());
            settings.Connect(shell.Object);

            Assert.Same(pluginSettings, settings.GetWorkflowPluginSettings());
            Assert.Equal(new[] { "A" }, settings.GetActivitiesManagerSettings().HiddenActivities);
            settings.SaveWorkflowPluginSetting("HideSequences", false);
            Assert.Equal("HideSequences", saved.SettingName);
            Assert.Equal(false, saved.SettingValue);

            var raised = new List<string>();
            settings.SettingsChanged += (s, e) => raised.Add("changed");
            settings.ActivitiesFilesDeleted += (s, e) => raised.Add("deleted");
            settings.RaiseSettingsChanged();
            settings.SettingsReset();
            Assert.Equal(new[] { "changed", "deleted" }, raised);
        }
    }
}
