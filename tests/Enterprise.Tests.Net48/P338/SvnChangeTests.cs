using SharpSvn;
using UiPath.Studio.Plugin.Svn;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Xunit;

namespace Enterprise.Tests.P338
{
    public class SvnChangeTests
    {
        [Fact]
        public void A_change_describes_its_subversion_state_and_maps_it_to_the_common_status()
        {
            var change = new SVNChange("C:/proj/Main.xaml", "C:/proj/Old.xaml", SvnStatus.Modified);

            Assert.Equal("Modified", change.Description);
            Assert.Equal(Status.Edited, change.Status);
            Assert.Equal("C:/proj/Main.xaml", change.LocalItemPath);
            Assert.Equal("C:/proj/Old.xaml", change.OriginalItemPath);
        }

        [Fact]
        public void A_locked_item_keeps_its_state_inside_the_lock_text()
        {
            var change = new SVNChange("Main.xaml", null, SvnStatus.Normal, locked: true);

            Assert.Equal("Normal (locked)", change.Description);
            Assert.Equal(Status.Unmodified, change.Status);
        }

        [Theory]
        [InlineData(SvnStatus.NotVersioned, Status.Not_Included)]
        [InlineData(SvnStatus.Missing, Status.Deleted)]
        [InlineData(SvnStatus.Replaced, Status.Edited)]
        [InlineData(SvnStatus.Conflicted, Status.Conflicted)]
        public void Subversion_states_map_to_the_common_statuses(SvnStatus state, Status expected)
        {
            Assert.Equal(expected, new SVNChange("a", "a", state).Status);
        }
    }
}
