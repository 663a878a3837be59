using System;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    /// <summary>The tab indicators, on a clock the tests move.</summary>
    public class TerminalActivityTrackerTests
    {
        private DateTimeOffset _now = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private readonly TerminalActivityTracker _tracker;

        public TerminalActivityTrackerTests() => _tracker = new TerminalActivityTracker(() => _now);

        private void Wait(double seconds) => _now = _now.AddSeconds(seconds);

        [Fact]
        public void A_real_burst_that_goes_quiet_asks_for_attention_once()
        {
            Assert.True(_tracker.NoteOutput("t1", 100));
            Wait(4);
            Assert.False(_tracker.NoteOutput("t1", 100));
            Assert.True(_tracker.AnyWorking);

            Wait(9);
            Assert.False(_tracker.Sweep(_ => true).Changed);
            Wait(1);
            var result = _tracker.Sweep(_ => true);

            Assert.True(result.Changed);
            Assert.Equal(new[] { "t1" }, result.Escalated);
            Assert.Equal(TerminalActivity.Attention, _tracker.ActivityOf("t1"));
            Assert.True(_tracker.Clear("t1"));
            Assert.False(_tracker.Clear("t1"));
        }

        [Fact]
        public void A_blip_or_a_refused_burst_settles_without_attention()
        {
            _tracker.NoteOutput("blip", 500);
            _tracker.NoteOutput("refused", 4096);
            var asked = 0;
            Wait(10);

            var result = _tracker.Sweep(id => { asked++; return false; });

            Assert.True(result.Changed);
            Assert.Empty(result.Escalated);
            Assert.Equal(1, asked);
            Assert.Equal(TerminalActivity.None, _tracker.ActivityOf("blip"));
            Assert.Equal(TerminalActivity.None, _tracker.ActivityOf("refused"));
        }

        [Fact]
        public void Integrated_commands_light_at_start_and_keep_a_failure_past_the_prompt()
        {
            Assert.True(_tracker.NoteCommandStart("t1", viewed: false));
            Assert.True(_tracker.IsCommandRunning("t1"));
            Wait(20);
            // A command still running stays Working however quiet it is.
            _tracker.Sweep(_ => false);
            Assert.Equal(TerminalActivity.Working, _tracker.ActivityOf("t1"));

            Assert.True(_tracker.NoteCommandEnd("t1", exitCode: 1, viewed: false));
            Assert.False(_tracker.NotePrompt("t1"));
            Assert.Equal(TerminalActivity.Attention, _tracker.ActivityOf("t1"));
            // Redraws at the prompt are not work any more.
            Assert.False(_tracker.NoteOutput("t1", 9000));
        }

        [Fact]
        public void A_quick_quiet_command_or_a_viewed_tab_ends_with_no_indicator()
        {
            _tracker.NoteCommandStart("quick", viewed: false);
            Wait(1);
            Assert.True(_tracker.NoteCommandEnd("quick", exitCode: 0, viewed: false));
            Assert.Equal(TerminalActivity.None, _tracker.ActivityOf("quick"));

            Assert.False(_tracker.NoteCommandStart("viewed", viewed: true));
            Wait(5);
            Assert.False(_tracker.NoteCommandEnd("viewed", exitCode: 2, viewed: true));
            Assert.Equal(TerminalActivity.None, _tracker.ActivityOf("viewed"));

            // An end with no start counts only as a failure.
            Assert.True(_tracker.NoteCommandEnd("late", exitCode: 127, viewed: false));
            Assert.True(_tracker.AnyAttention);
        }
    }
}
