using System.IO;
using UiPath.Studio.Terminal;
using Xunit;

namespace Enterprise.Tests.P171
{
    public class TerminalPathHelpersTests
    {
        [Theory]
        [InlineData("git-bash", "/c/it's\n", "'/c/it'\\''s'")]
        [InlineData("wsl", "/mnt/c/a b", "'/mnt/c/a b'")]
        [InlineData("pwsh", "C:\\it’s o'k", "'C:\\it’’s o''k'")]
        [InlineData("windows-powershell", "C:\\x", "'C:\\x'")]
        [InlineData("cmd", "C:\\a \"b\"\r", "\"C:\\a b\"")]
        public void Paths_are_quoted_for_each_shell(string shellId, string path, string expected)
            => Assert.Equal(expected, TerminalPathHelpers.QuoteForShell(shellId, path));

        [Fact]
        public void Drive_paths_translate_for_wsl_and_git_bash()
        {
            Assert.Equal("/mnt/d/Work/x", TerminalPathHelpers.ToShellPath("wsl", @"D:\Work\x"));
            Assert.Equal(@"D:\Work\x", TerminalPathHelpers.ToShellPath("cmd", @"D:\Work\x"));
            Assert.Equal(@"D:\Work\x", TerminalPathHelpers.FromShellPath("wsl", "/mnt/d/Work/x"));
            Assert.Equal("/mnt/c", TerminalPathHelpers.FromShellPath("wsl", "/mnt/c"));
            Assert.Equal(@"C:\Users", TerminalPathHelpers.FromShellPath("git-bash", "/c/Users"));
            Assert.Equal("/c/Users", TerminalPathHelpers.FromShellPath("pwsh", "/c/Users"));
        }

        [Fact]
        public void The_first_existing_folder_wins()
        {
            var temp = Path.GetTempPath();
            Assert.Equal(temp, TerminalPathHelpers.FirstExistingDir(null, " ", "/no/such/folder", temp));
            Assert.Equal("", TerminalPathHelpers.FirstExistingDir("/no/such/folder"));
        }

        [Theory]
        [InlineData(@"C:\Program Files\PowerShell\7\PWSH.EXE", "powershell")]
        [InlineData("windows-powershell", "powershell")]
        [InlineData("/usr/bin/zsh", "bash")]
        [InlineData("git-bash", "bash")]
        [InlineData("cmd", "cmd")]
        [InlineData("wsl", "wsl")]
        [InlineData("/usr/bin/nu", "shell")]
        public void Shells_map_to_their_icon_family(string pathOrId, string icon)
            => Assert.Equal(icon, TerminalShellIconResolver.GetIcon(pathOrId));
    }
}
