using System.Collections.Generic;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    /// <summary>
    /// Dropped paths pasted into a terminal, converted and quoted for its shell as the bridge wires
    /// it; the clipboard and image paths are WPF's and are followed through the code.
    /// </summary>
    public class ClipboardPasteServiceTests
    {
        [Fact]
        public void Dropped_paths_are_pasted_as_shell_paths_to_a_known_terminal_only()
        {
            var pasted = new List<(string, string)>();
            using var service = new ClipboardPasteService(
                terminalExists: id => id == "t1",
                pasteTextToTerminal: (id, text) => pasted.Add((id, text)),
                toShellPath: (id, path) => TerminalPathHelpers.ToShellPath("wsl", path),
                quoteForShell: (id, path) => TerminalPathHelpers.QuoteForShell("wsl", path));

            service.PastePathsTo("t1", new[] { @"C:\My Files\a.txt", "", @"D:\b" });
            service.PastePathsTo("t2", new[] { @"C:\x" });
            service.PastePathsTo("t1", new string[0]);

            Assert.Equal(new[] { ("t1", "'/mnt/c/My Files/a.txt' '/mnt/d/b'") }, pasted);
        }
    }
}
