using System.Linq;
using Moq;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The trail a run leaves on the activities of its workflows: one mark per activity, the
    /// latest state winning, found by the workflow's path.
    /// </summary>
    public class B1_ExecutionTrailTests
    {
        private readonly Mock<ICoverableActivityReader> _coverable = new Mock<ICoverableActivityReader>();
        private readonly ExecutionTrailService _trail;

        public B1_ExecutionTrailTests()
        {
            _trail = new ExecutionTrailService(Mock.Of<IDesignerRepository>(), _coverable.Object);
        }

        [Fact]
        public void A_run_keeps_one_mark_per_activity_with_its_latest_state_and_finds_a_workflows_marks_whatever_the_paths_case()
        {
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Seq_1", "/work/p/Main.xaml", ActivityMarkType.ExecutionTrailFinished));
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Assign_1", "/work/p/Main.xaml", ActivityMarkType.ExecutionTrailFinished));
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Assign_1", "/work/p/Main.xaml", ActivityMarkType.ExecutionTrailError));
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Log_1", "/work/p/Other.xaml", ActivityMarkType.Seen));
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Ignored", null, ActivityMarkType.Seen));

            var marks = _trail.GetExecutionTrail("/work/p/MAIN.xaml").ToDictionary(t => t.ActivityIdRef, t => t.TrailType);

            Assert.Equal(2, marks.Count);
            Assert.Equal(ActivityMarkType.ExecutionTrailFinished, marks["Seq_1"]);
            Assert.Equal(ActivityMarkType.ExecutionTrailError, marks["Assign_1"]);
            Assert.Equal(2, _trail.GetExecutionTrails().Count);
        }

        [Fact]
        public void Removing_a_workflows_trail_or_clearing_forgets_the_marks_and_the_coverable_activities_come_from_the_reader()
        {
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Seq_1", "/work/p/Main.xaml", ActivityMarkType.Seen));
            _trail.AddExecutionTrail(new ActivityExecutionTrail("Log_1", "/work/p/Other.xaml", ActivityMarkType.Seen));
            _coverable.Setup(c => c.GetCoverableActivityIds("/work/p/Main.xaml")).Returns(new[] { "Seq_1", "Log_2" });

            _trail.RemoveExecutionTrail("/work/p/Main.xaml");
            Assert.Empty(_trail.GetExecutionTrail("/work/p/Main.xaml"));
            Assert.Single(_trail.GetExecutionTrail("/work/p/Other.xaml"));

            _trail.Clear();
            Assert.Empty(_trail.GetExecutionTrails());
            Assert.Equal(new[] { "Seq_1", "Log_2" }, _trail.GetCoverableActivityIds("/work/p/Main.xaml"));
        }
    }
}
