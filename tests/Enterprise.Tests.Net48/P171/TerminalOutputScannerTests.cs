using System.Linq;
using System.Text;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    public class TerminalOutputScannerTests
    {
        private static TerminalMarker[] Scan(TerminalOutputScanner scanner, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return scanner.Scan(bytes, bytes.Length).ToArray();
        }

        [Fact]
        public void Prompt_and_command_marks_are_read_with_either_terminator()
        {
            var markers = Scan(new TerminalOutputScanner(),
                "\u001b]133;A\u0007$ \u001b]133;B\u001b\\ls\r\n\u001b]133;C\u0007out\u001b]133;D;-2;x\u0007\u001b]133;D\u0007\u001b]133;Z\u0007");

            Assert.Equal(
                new[] { TerminalMarkerKind.PromptStart, TerminalMarkerKind.CommandStart, TerminalMarkerKind.CommandExecuting, TerminalMarkerKind.CommandFinished, TerminalMarkerKind.CommandFinished },
                markers.Select(m => m.Kind).ToArray());
            Assert.Equal(-2, markers[3].ExitCode);
            Assert.Null(markers[4].ExitCode);
        }

        [Fact]
        public void A_sequence_cut_across_reads_is_still_found()
        {
            var scanner = new TerminalOutputScanner();
            Assert.Empty(Scan(scanner, "text \u001b]7;file://host/home/r\u00e9"));
            var markers = Scan(scanner, "sum%20x\u001b");
            Assert.Empty(markers);

            var marker = Assert.Single(Scan(scanner, "\\more"));
            Assert.Equal(TerminalMarkerKind.WorkingDirectory, marker.Kind);
            Assert.Equal("/home/r\u00e9sum x", marker.Path);
        }

        [Fact]
        public void Windows_drive_paths_turn_native_and_other_sequences_are_skipped()
        {
            var markers = Scan(new TerminalOutputScanner(),
                "\u001b]0;title;133;A\u0007\u001b]7;file://pc/C:/Users/me\u0007\u001b]7;http://x/y\u0007\u001b]133;\u0007");

            var marker = Assert.Single(markers);
            Assert.Equal(@"C:\Users\me", marker.Path);
        }

        [Fact]
        public void An_oversized_payload_is_dropped_and_the_next_sequence_is_read()
        {
            var markers = Scan(new TerminalOutputScanner(),
                "\u001b]7;file://h/" + new string('a', 5000) + "\u0007\u001b]133;C\u0007");

            Assert.Equal(TerminalMarkerKind.CommandExecuting, Assert.Single(markers).Kind);
        }
    }
}
