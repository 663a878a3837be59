using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    /// <summary>Shell detection over a made-up file system and environment.</summary>
    public class TerminalShellProviderTests
    {
        private readonly HashSet<string> _files = new HashSet<string>();
        private readonly Dictionary<string, string> _env = new Dictionary<string, string>();
        private readonly List<string> _etcShells = new List<string>();

        private TerminalShellProvider Provider(bool isWindows, bool isMac = false)
            => new TerminalShellProvider(_files.Contains, name => _env.TryGetValue(name, out var value) ? value : null, _ => _etcShells, isWindows, isMac);

        [Fact]
        public void Windows_shells_are_found_in_their_usual_places_and_cmd_is_the_default()
        {
            // Folders in this system's path form, so PATH splits and paths combine here as on Windows.
            _env["SystemRoot"] = Path.Combine("w", "Windows");
            _env["PATH"] = string.Join(Path.PathSeparator.ToString(), "", Path.Combine("d", "Tools", "Git", "cmd"), Path.Combine("d", "ps"));
            _env["ComSpec"] = Path.Combine("w", "missing", "cmd.exe");
            _files.UnionWith(new[]
            {
                Path.Combine("d", "ps", "pwsh.exe"),
                Path.Combine("w", "Windows", "System32", "cmd.exe"),
                Path.Combine("d", "Tools", "Git", "cmd", "git.exe"),
                Path.Combine("d", "Tools", "Git", "bin", "bash.exe"),
            });

            var provider = Provider(isWindows: true);
            var shells = provider.GetAvailableShells();

            Assert.Equal(new[] { "pwsh", "cmd", "git-bash" }, shells.Select(s => s.Id));
            Assert.StartsWith("\"", shells[0].Command);
            Assert.EndsWith("bash.exe\" -i -l", shells[2].Command);
            Assert.Equal("cmd", provider.GetDefaultShell().Id);
        }

        [Fact]
        public void Posix_shells_come_from_SHELL_and_etc_shells_once_each()
        {
            _env["SHELL"] = "/usr/local/bin/bash";
            _files.UnionWith(new[] { "/etc/shells", "/bin/bash", "/usr/local/bin/bash", "/bin/zsh" });
            _etcShells.AddRange(new[] { "# comment", "", "/bin/bash", " /usr/local/bin/bash ", "/bin/zsh", "/bin/missing" });

            var provider = Provider(isWindows: false);
            var shells = provider.GetAvailableShells();

            Assert.Equal(new[] { "/usr/local/bin/bash", "/bin/bash", "/bin/zsh" }, shells.Select(s => s.Id));
            Assert.Equal(new[] { "bash", "bash (/bin)", "zsh" }, shells.Select(s => s.DisplayName));
            Assert.Equal("/usr/local/bin/bash", provider.GetDefaultShell().Command);
        }

        [Fact]
        public void With_nothing_found_the_platform_shell_is_the_default()
        {
            Assert.Empty(Provider(isWindows: false, isMac: true).GetAvailableShells());
            Assert.Equal("/bin/zsh", Provider(isWindows: false, isMac: true).GetDefaultShell().Command);
            Assert.Equal("\"cmd.exe\"", Provider(isWindows: true).GetDefaultShell().Command);
        }
    }
}
