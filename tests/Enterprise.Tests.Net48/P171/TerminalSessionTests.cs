using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    /// <summary>
    /// A terminal tab's session over the default process factory: here the shell runs on a POSIX
    /// pseudo terminal (the Windows pseudo console is followed through the code).
    /// </summary>
    public class TerminalSessionTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p171-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly ManualResetEventSlim _exited = new ManualResetEventSlim();

        public void Dispose() => Directory.Delete(_folder, true);

        private TerminalSession Start(ITerminalProcessFactory factory, IReadOnlyDictionary<string, string> environment = null)
        {
            var session = new TerminalSession("t1", factory, "/bin/sh", _folder, environment);
            session.OutputProduced += data =>
            {
                lock (_output)
                    _output.Append(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
            };
            session.Exited += () => _exited.Set();
            return session;
        }

        private void Type(TerminalSession session, string text) => session.WriteInput(Encoding.UTF8.GetBytes(text));

        private string Output()
        {
            lock (_output)
                return _output.ToString();
        }

        private bool WaitFor(string text, int milliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < deadline)
            {
                if (Output().Contains(text))
                    return true;

                Thread.Sleep(20);
            }

            return false;
        }

        private static bool Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public void The_shell_starts_at_the_first_size_runs_typed_input_in_its_folder_and_exits()
        {
            using var session = Start(new TerminalProcessFactory(), new Dictionary<string, string> { ["COLORFGBG"] = "15;0" });
            // Typed before the shell exists: held until it starts.
            Type(session, "echo colors=$COLORFGBG''\r");
            session.HandleResize(0, 24);
            Assert.Null(session.GetProcessId());

            session.HandleResize(100, 30);
            Assert.NotNull(session.GetProcessId());
            Assert.True(WaitFor("colors=15;0"), Output());

            Type(session, "stty size; echo at-''prompt\r");
            Assert.True(WaitFor("30 100"), Output());
            Assert.True(WaitFor("at-prompt"));
            Assert.Equal(_folder, session.GetCurrentDirectory());
            Assert.False(session.HasRunningChildProcess());

            Type(session, "sleep 5\r");
            Assert.True(Eventually(session.HasRunningChildProcess));

            session.Dispose();
            Assert.True(_exited.Wait(10000));
            Assert.False(session.HasRunningChildProcess());
        }

        [Fact]
        public void Shell_integration_marks_in_the_output_are_reported_while_the_output_passes_unchanged()
        {
            var markers = new List<TerminalMarker>();
            using var session = Start(new TerminalProcessFactory());
            session.MarkerProduced += marker =>
            {
                lock (markers)
                    markers.Add(marker);
            };
            session.HandleResize(80, 24);

            Type(session, "printf '\\033]133;D;3\\007\\033]7;file://host/tmp/a%%20b\\033\\\\done\\n'\r");
            Assert.True(WaitFor("done\r\n"), Output());
            lock (markers)
            {
                Assert.Contains(markers, m => m.Kind == TerminalMarkerKind.CommandFinished && m.ExitCode == 3);
                Assert.Contains(markers, m => m.Kind == TerminalMarkerKind.WorkingDirectory && m.Path == "/tmp/a b");
            }

            Assert.True(WaitFor("\u001b]133;D;3\u0007"));
            Type(session, "exit\r");
            Assert.True(_exited.Wait(10000));
        }

        private sealed class FailingFactory : ITerminalProcessFactory
        {
            public ITerminalProcess Start(string command, string workingDirectory, short columns, short rows,
                IReadOnlyDictionary<string, string> environment = null, IReadOnlyList<string> arguments = null)
                => throw new FileNotFoundException("no such shell");
        }

        [Fact]
        public void A_shell_that_cannot_start_is_reported_in_the_pane()
        {
            using var session = Start(new FailingFactory());
            session.HandleResize(80, 24);
            Assert.True(WaitFor("\u001b[31mFailed to start process: no such shell"));
            Assert.Null(session.GetProcessId());
        }

        [Fact]
        public void An_external_session_owns_no_process()
        {
            using var session = new TerminalSession("t9");
            session.HandleResize(80, 24);
            session.WriteInput(new byte[] { 1 });
            Assert.True(session.IsExternal);
            Assert.Null(session.GetProcessId());
            Assert.Null(session.GetCurrentDirectory());
        }
    }
}
