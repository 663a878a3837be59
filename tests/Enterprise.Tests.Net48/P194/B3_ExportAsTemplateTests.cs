using Moq;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The "export as template" command: offered for a workflow project whose kind has a registered template.</summary>
    public class B3_ExportAsTemplateTests
    {
        [Fact]
        public void A_project_of_a_registered_kind_can_be_exported_and_a_template_or_another_kind_cannot()
        {
            var wizard = Wizard("Development");
            wizard.Register(new TemplateProjectDescription("Process", OutputType.Process, ProjectProfile.Development));

            Assert.True(wizard.CanExportAsTemplate(Project(OutputType.Process, isTemplate: false)));
            Assert.False(wizard.CanExportAsTemplate(Project(OutputType.Process, isTemplate: true)));
            Assert.False(wizard.CanExportAsTemplate(Project(OutputType.Library, isTemplate: false)));
            Assert.False(wizard.CanExportAsTemplate(new Mock<IProject>().Object));
        }

        [Fact]
        public void The_business_profile_offers_no_export()
        {
            var wizard = Wizard("Business");
            wizard.Register(new TemplateProjectDescription("Process", OutputType.Process, ProjectProfile.Development));

            Assert.False(wizard.CanExportAsTemplate(Project(OutputType.Process, isTemplate: false)));
        }

        private static TemplateProjectWizard Wizard(string profileKey)
        {
            var profile = new Mock<IProfile>();
            profile.Setup(p => p.ProfileKey).Returns(profileKey);
            return new TemplateProjectWizard(null, null, null, null, null, null, null, profile.Object);
        }

        private static IProject Project(OutputType outputType, bool isTemplate)
        {
            var project = new Mock<IWorkflowProjectModel>();
            project.Setup(p => p.OutputType).Returns(outputType);
            project.Setup(p => p.ProjectProfile).Returns(ProjectProfile.Development);
            project.Setup(p => p.IsTemplate).Returns(isTemplate);
            return project.Object;
        }
    }
}
