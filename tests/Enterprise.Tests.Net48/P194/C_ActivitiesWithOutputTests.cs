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
    /// Activities with outputs: when the feature is on, and how an output's auto-filled variable names
    /// its activity and output (the designer's paste, delete and rebind behaviours rest on both).
    /// </summary>
    public class C_ActivitiesWithOutputTests
    {
        [Theory]
        [InlineData("ReadRange_1_DataTable", "ReadRange_1", "DataTable", "ReadRange")]
        [InlineData(" Read_Range_12_Data_Table ", "Read_Range_12", "Data_Table", "Read_Range")]
        public void An_auto_filled_variable_names_the_activity_by_its_IdRef_and_the_output(string expression, string idRef, string output, string type)
        {
            Assert.True(expression.IsExpressionActivityOutput(out var activityIdRef, out var outputName, out var activityTypeName));

            Assert.Equal(idRef, activityIdRef);
            Assert.Equal(output, outputName);
            Assert.Equal(type, activityTypeName);
        }

        [Theory]
        [InlineData("result")]
        [InlineData("Assign_Result")]
        [InlineData("Assign_1")]
        [InlineData("Assign_1.Result")]
        [InlineData(null)]
        public void Any_other_expression_is_a_variable_of_the_user(string expression)
        {
            Assert.False(expression.IsExpressionActivityOutput(out var activityIdRef, out var outputName, out _));
            Assert.Null(activityIdRef);
            Assert.Null(outputName);
        }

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
