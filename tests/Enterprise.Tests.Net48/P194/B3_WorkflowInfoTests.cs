using System;
using UiPath.Studio.Plugin.Workflow.WorkflowInfo;
using UiPath.StudioCommon.ActivitiesMetadata;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The workflow information window's rules: the tooltip's length and the help link.</summary>
    public class B3_WorkflowInfoTests
    {
        [Fact]
        public void A_tooltip_of_512_characters_and_an_https_help_link_are_valid()
        {
            var validator = new WorkflowInfoValidator(new WorkflowInformation { Tooltip = new string('t', 512), HelpLink = "https://docs.example.org/help" });

            Assert.True(validator.IsValid);
        }

        [Fact]
        public void A_longer_tooltip_is_an_error()
        {
            var validator = new WorkflowInfoValidator(new WorkflowInformation { Tooltip = new string('t', 513) });

            Assert.NotNull(validator.GetTooltipValidationError());
            Assert.False(validator.IsValid);
        }

        [Theory]
        [InlineData("ftp://files.example.org/help", false)]
        [InlineData("not a link", false)]
        [InlineData("http://%B3_WORKFLOW_HELP_HOST%/help", true)]
        public void A_help_link_must_be_an_http_or_https_address_after_its_environment_variables_are_expanded(string link, bool valid)
        {
            Environment.SetEnvironmentVariable("B3_WORKFLOW_HELP_HOST", "help.example.org");

            var error = new WorkflowInfoValidator(new WorkflowInformation { HelpLink = link }).GetHelpLinkValidationError();

            Assert.Equal(valid, error == null);
        }
    }
}
