using Moq;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// Activities with outputs: when the feature is on (the designer's paste, delete and rebind behaviours rest on it).
    /// </summary>
    public class C_ActivitiesWithOutputTests
    {
        [Theory]
        [InlineData(true, null, false, false, true)]
        [InlineData(false, "C:\\p\\project.json", true, false, true)]
        [InlineData(false, "C:\\p\\project.json", false, true, false)]
        [InlineData(false, null, false, true, true)]
        [InlineData(false, null, false, null, false)]
        public void The_feature_is_on_when_the_profile_forces_the_modern_design_else_as_the_open_project_else_as_the_user_setting(
            bool forced, string projectPath, bool projectModern, bool? settingModern, bool enabled)
        {
            var profile = new Mock<IProfile>();
            profile.Setup(p => p.GetFlag("ForceModernBehavior")).Returns(forced);
            var project = new Mock<IProjectWrapper>();
            project.SetupGet(p => p.ProjectPath).Returns(projectPath);
            project.SetupGet(p => p.ModernBehavior).Returns(projectModern);
            var settings = new Mock<ISettingsServiceWrapper>();
            settings.Setup(s => s.GetWorkflowPluginSettings()).Returns(new WorkflowPluginSettings { ModernBehavior = settingModern });

            Assert.Equal(enabled, ActivitiesWithOutputHelper.IsActivityWithOutputsEnabled(project.Object, profile.Object, settings.Object));
        }
    }
}
