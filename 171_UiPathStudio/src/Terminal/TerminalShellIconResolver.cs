using System.IO;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// Maps a shell EXE path or stable shell id to one of the shell families the UI renders as an
    /// icon: powershell, cmd, wsl, bash, or the generic shell. Pure file-name heuristic.
    /// </summary>
    internal static class TerminalShellIconResolver
    {
        public static string GetIcon(string? pathOrId)
        {
            var name = pathOrId ?? string.Empty;
            // Both separators are searched because the input may be a Windows path or a Unix-style
            // path.
            int slashIndex = name.LastIndexOfAny(new[] { '/', '\\' });
            if (slashIndex >= 0) name = name.Substring(slashIndex + 1);
            // The extension is dropped and case folded, so "C:\...\PowerShell.EXE" and "pwsh" both
            // map to "powershell".
            name = Path.GetFileNameWithoutExtension(name).ToLowerInvariant();
            return name switch
            {
                "pwsh" or "powershell" or "windows-powershell" => "powershell",
                "cmd" => "cmd",
                // Bash-family shells, Git Bash included.
                "bash" or "fish" or "zsh" or "git-bash" or "sh" => "bash",
                "wsl" => "wsl",
                _ => "shell"
            };
        }
    }
}
