using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using UiPath.Core;
using UiPath.Core.Enums;
using UiPath.Core.Extensions;
using UiPath.Core.Model;
using UiPath.Core.Model.Commands;
using UiPath.Core.Model.License;
using UiPath.Core.Services;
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
        public async Task A_finished_job_keeps_its_final_state_when_the_robot_still_reports_it_running()
        {
            var jobs = new InMemoryRepository<UiJob>();
            var job = jobs.Insert(new UiJob { Key = Guid.NewGuid(), State = JobState.Faulted, Info = "Stopped by error" });
            var unitOfWorkManager = new UnitOfWorkManager();
            var manager = new JobsManager(jobs, null, null, null, null) { UnitOfWorkManager = unitOfWorkManager };

            using (unitOfWorkManager.Begin())
            {
                await manager.UpdateAsync(new[] { new JobStatus { JobKey = job.Key.ToString(), JobState = JobState.Running, Info = "Running" } }, DateTime.Now);
            }

            Assert.Equal(JobState.Faulted, job.State);
            Assert.Equal("Stopped by error", job.Info);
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
        public void A_map_with_a_selector_under_a_parent_is_read_back_from_its_serialized_text()
        {
            var window = new UiPath.Core.Selector("<wnd app='notepad.exe' title='Untitled' />");
            var button = new UiPath.Core.Selector("<wnd app='notepad.exe' title='Untitled' /><ctrl role='button' name='OK' />").GetPartialSelector(window);
            var map = new UiMap();
            var key = map.AddSelector(button);

            var read = new UiMap(map.Serialize());

            Assert.True(read[key].IsEqual(button));
            Assert.True(read[key].ParentSelector.IsEqual(window));
        }

        [Fact]
        public void A_log_context_with_a_numeric_tenant_is_read_back_after_serialization()
        {
            var entity = new UiPath.Core.Logging.LogContextDataEntity { Properties = { [UiPath.Core.Logging.LogContext.TenantIdProperty] = 5 } };
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new System.IO.MemoryStream();

            formatter.Serialize(stream, entity);
            stream.Position = 0;
            var read = (UiPath.Core.Logging.LogContextDataEntity)formatter.Deserialize(stream);

            Assert.Equal(5, read.Properties[UiPath.Core.Logging.LogContext.TenantIdProperty]);
        }

        [Fact]
        public void Ocr_text_with_brackets_and_signs_is_found_as_written()
        {
            var infos = new[]
            {
                new TextInfo("Total", new Rectangle(0, 0, 40, 10)),
                new TextInfo("(5+3)", new Rectangle(50, 0, 40, 10)),
            };

            var region = new ScrapeResult("Total (5+3)", infos).GetTextRegion("(5+3)", 0, CancellationToken.None);

            Assert.Equal(new Rectangle(50, 0, 40, 10), region.Rectangle);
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
