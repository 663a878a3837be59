using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Enums;
using UiPath.Core.Extensions;
using UiPath.Core.Model;
using UiPath.Core.Model.Commands;
using UiPath.Core.Model.License;
using UiPath.Core.Services.Commands;
using Xunit;
using CoreImage = UiPath.Core.Image;

namespace Enterprise.Tests.P452
{
    public class CoreRulesTests
    {
        [Fact]
        public async Task A_job_being_stopped_gets_a_soft_stop_and_one_being_terminated_a_kill()
        {
            var manager = new CommandsManager(null);
            var release = new UiRelease { Key = System.Guid.NewGuid() };

            // The jobs manager marks a soft stop as Canceling; the commands manager reads it as Stopping.
            var stop = Assert.IsType<StopProcessCommand>(await manager.GetCommandAsync(new UiJob { State = JobState.Canceling, Release = release }));
            Assert.Equal(StopStrategy.SoftStop, stop.StopStrategy);
            Assert.Equal("StopProcess", stop.Type);
            Assert.Equal(release.Key, stop.ProcessKey);

            var kill = Assert.IsType<StopProcessCommand>(await manager.GetCommandAsync(new UiJob { State = JobState.Terminating, Release = release }));
            Assert.Equal(StopStrategy.Kill, kill.StopStrategy);
        }

        [Fact]
        public void Stopped_jobs_are_final_and_stopping_ones_are_being_canceled()
        {
            Assert.True(JobState.Canceled.IsFinal());
            Assert.True(JobState.Faulted.IsFinal());
            Assert.False(JobState.Running.IsFinal());
            Assert.True(JobState.Canceling.IsCanceling());
            Assert.False(JobState.Pending.IsCanceling());
        }

        [Fact]
        public void A_selector_under_a_parent_is_cut_to_the_tags_below_it_and_compared_in_order()
        {
            var window = new UiPath.Core.Selector("<wnd app='notepad.exe' title='Untitled' /><ctrl name='Text' />");
            var full = new UiPath.Core.Selector("<wnd app='notepad.exe' title='Untitled' /><ctrl name='Text' /><ctrl role='button' name='OK' />");

            Assert.Equal(3, full.GetTagCount());
            var partial = full.GetPartialSelector(window);
            Assert.Equal(1, partial.GetTagCount());
            Assert.True(partial.IsEqual(new UiPath.Core.Selector("<ctrl role='button' name='OK' />")));
            Assert.Same(window, partial.ParentSelector);

            // The second tag differs, so the selector is not under this parent.
            Assert.Null(full.GetPartialSelector(new UiPath.Core.Selector("<wnd app='notepad.exe' /><ctrl name='Other' />")));
            Assert.Throws<UiPath.Core.InvalidSelectorException>(() => new UiPath.Core.Selector("<wnd app='x'"));
        }

        [Fact]
        public void Each_robot_type_takes_its_licences_from_its_own_count()
        {
            var license = new LicenseModel { Attended = 1, Unattended = 2, Free = 3, Dev = 4 };

            Assert.Equal(1, license.GetCountForRobotType(RobotType.FrontOffice));
            Assert.Equal(2, license.GetCountForRobotType(RobotType.BackOffice));
            Assert.Equal(3, license.GetCountForRobotType(RobotType.DevTest));
            Assert.Equal(4, license.GetCountForRobotType(RobotType.Development));
        }

        [Fact]
        public void An_image_is_found_at_each_place_it_appears_and_not_where_it_does_not()
        {
            using (var screen = new Bitmap(40, 20))
            using (var pattern = new Bitmap(4, 4))
            using (var other = new Bitmap(4, 4))
            {
                using (var g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 2, 3, 4, 4);
                    g.FillRectangle(Brushes.Black, 25, 10, 4, 4);
                }
                using (var g = Graphics.FromImage(pattern))
                    g.Clear(Color.Black);
                using (var g = Graphics.FromImage(other))
                    g.Clear(Color.Red);

                var haystack = new CoreImage(screen, 0);
                var matches = haystack.FindAll(new CoreImage(pattern, 0), 0.9).Select(r => r.Rectangle.Value).ToList();

                Assert.Equal(new[] { new Rectangle(2, 3, 4, 4), new Rectangle(25, 10, 4, 4) }, matches);
                Assert.Equal(new Rectangle(2, 3, 4, 4), haystack.Find(new CoreImage(pattern, 0), 0.9).Rectangle);
                Assert.True(haystack.Find(new CoreImage(other, 0), 0.9).IsEmpty());
            }
        }
    }
}
