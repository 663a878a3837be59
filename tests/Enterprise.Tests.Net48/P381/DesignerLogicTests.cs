using System;
using UiPath.CV.Activities.Design.ViewModels;
using Xunit;

namespace Enterprise.Tests.P381
{
    /// <summary>
    /// The windows and the converter need WPF, which doesn't run here; their view models and the
    /// object browser texts are plain logic.
    /// </summary>
    public class DesignerLogicTests
    {
        [Fact]
        public void The_agreement_records_the_choice_before_it_tells_that_it_is_complete()
        {
            var viewModel = new UserAgreementViewModel();
            bool? seen = null;
            viewModel.Completed += (sender, e) => seen = viewModel.AreTermsAndConditionsAccepted;

            viewModel.AcceptCommand.Execute(null);
            Assert.True(seen);

            viewModel.RejectCommand.Execute(null);
            Assert.False(seen);
            Assert.False(viewModel.AreTermsAndConditionsAccepted);
        }

        [Fact]
        public void The_message_box_result_is_true_once_ok_is_pressed()
        {
            var viewModel = new AdvancedMessageBoxViewModel { Message = "m", MessageTitle = "t" };
            var completed = 0;
            viewModel.Completed += (sender, e) => completed++;
            Assert.False(viewModel.Result);

            viewModel.OkCommand.Execute(null);

            Assert.True(viewModel.Result);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void The_object_browser_names_the_descriptor_and_the_core_targets_and_nothing_else()
        {
            var resources = new ObjectBrowserResources();

            Assert.Equal("CV descriptor", resources.GetContentDisplayName("CVDescriptor"));
            Assert.Equal("Target", resources.GetContentDisplayName("Target"));
            Assert.Equal("Partial target", resources.GetContentDisplayName("PartialTarget"));
            Assert.Equal(string.Empty, resources.GetContentDisplayName("Anchor"));
        }
    }
}
