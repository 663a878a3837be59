using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using Xunit;

namespace Enterprise.Tests.P215
{
    public class SourceControlContractsTests
    {
        private sealed class Change : IChange
        {
            public string Description { get; set; }
            public string LocalItemPath { get; set; }
            public string OriginalItemPath { get; set; }
            public Status Status { get; set; }
        }

        [Fact]
        public void Check_in_options_are_copied_whole_and_a_missing_source_leaves_them_as_they_are()
        {
            var source = new CheckInCommandArgs
            {
                CommitMessage = "fix", Title = "Commit", SurpressFeedbackOnNoChanges = true, ThrowOnCancel = true, ThrowOnNoChanges = true
            };

            var copy = new CheckInCommandArgs(source);

            Assert.Equal(("fix", "Commit", true, true, true),
                (copy.CommitMessage, copy.Title, copy.SurpressFeedbackOnNoChanges, copy.ThrowOnCancel, copy.ThrowOnNoChanges));
            copy.CopyFrom(null);
            Assert.Equal("fix", copy.CommitMessage);
            Assert.Null(new CheckInCommandArgs(null).CommitMessage);
        }

        [Fact]
        public void A_change_resolves_its_original_path_to_the_local_one_unless_it_was_renamed()
        {
            Assert.Equal("New.xaml", new Change { LocalItemPath = "New.xaml", OriginalItemPath = "" }.ResolveOriginalPath());
            Assert.Equal("Old.xaml", new Change { LocalItemPath = "New.xaml", OriginalItemPath = "Old.xaml" }.ResolveOriginalPath());
        }

        [Fact]
        public void A_change_group_has_content_with_a_path_or_a_child_group()
        {
            Assert.False(new ChangeGroup { DisplayName = "Empty" }.HasContent());
            Assert.True(new ChangeGroup { Paths = new[] { "Main.xaml" } }.HasContent());
            Assert.True(new ChangeGroup { Children = new IChangeGroup[] { new ChangeGroup() } }.HasContent());
        }

        [Fact]
        public void Source_control_settings_compare_and_copy_by_value()
        {
            var settings = new SourceControlSettings();
            settings.CopyFrom(new SourceControlSettings { CheckInOnPublish = true });
            settings.CopyFrom(null);

            Assert.True(settings.CheckInOnPublish);
            Assert.True(settings.Equals(new SourceControlSettings { CheckInOnPublish = true }));
            Assert.False(settings.Equals(null));
        }
    }
}
