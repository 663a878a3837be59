/*
 * Discovers which shells exist on the host, returns each as a profile holding an id, a display
 * name and a command line, and picks a default among them. GetAvailableShells branches once on the
 * injected OS flag. On Windows it probes environment variables, fixed install folders and PATH in
 * a set order. Elsewhere it reads SHELL and /etc/shells. All file, environment and line reading
 * goes through the delegates set in the constructor, and nothing is cached, so each call repeats
 * the probing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UiPath.Studio.Terminal;

/// <summary>
/// Enumerates the shells installed on this machine, each with the command line that starts it.
/// Availability is a straight filesystem check. Everything that touches the OS is an injected delegate, so tests
/// can drive it with a fake file system instead of the real machine.
/// </summary>
public sealed class TerminalShellProvider : ITerminalShellProvider
{
    private readonly Func<string, bool> _fileExists;
    private readonly Func<string, string> _getEnv;
    private readonly Func<string, IEnumerable<string>> _readLines;
    private readonly bool _isWindows;
    private readonly bool _isMac;

    /// <summary>
    /// Windows profiles use these fixed ids, which lets GetDefaultShell find Command Prompt by
    /// CmdId; POSIX profiles use their full path as id instead.
    /// </summary>
    private const string PwshId = "pwsh";
    private const string WindowsPowerShellId = "windows-powershell";
    private const string CmdId = "cmd";
    private const string GitBashId = "git-bash";
    private const string WslId = "wsl";
    /// <summary>
    /// Appended after the quoted bash path to start Git Bash as an interactive login shell, e.g.
    /// "C:\Program Files\Git\bin\bash.exe" -i -l.
    /// </summary>
    private const string GitBashLoginArgs = "-i -l";

    /// <summary>
    /// Binds the delegates to the real file system and environment; the OS flags are read once,
    /// here, not on each query.
    /// </summary>
    public TerminalShellProvider()
        : this(
            File.Exists,
            Environment.GetEnvironmentVariable,
            ReadLinesSafe,
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows),
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
    {
    }

    /// <summary>
    /// Each delegate replaces one OS call. isMac is read only after the Windows check, so it
    /// matters only when isWindows is false.
    /// </summary>
    internal TerminalShellProvider(
        Func<string, bool> fileExists,
        Func<string, string> getEnv,
        Func<string, IEnumerable<string>> readLines,
        bool isWindows,
        bool isMac)
    {
        _fileExists = fileExists;
        _getEnv = getEnv;
        _readLines = readLines;
        _isWindows = isWindows;
        _isMac = isMac;
    }

    public IReadOnlyList<TerminalShellProfile> GetAvailableShells()
        => _isWindows ? GetWindowsShells() : GetPosixShells();

    public TerminalShellProfile GetDefaultShell()
    {
        var shells = GetAvailableShells();
        // Reached on Windows when no probe hits, and on POSIX when even the built-in default path
        // fails the existence check.
        if (shells.Count == 0)
            return FallbackShell();

        if (_isWindows)
            return shells.FirstOrDefault(s => s.Id == CmdId) ?? shells[0];

        // Compared ordinally against Command, which on POSIX is the bare unquoted path, so
        // SHELL=/bin/zsh matches exactly that profile; an unset SHELL matches nothing and the
        // first listed shell wins.
        var shellEnv = _getEnv("SHELL");
        return shells.FirstOrDefault(s => string.Equals(s.Command, shellEnv, StringComparison.Ordinal)) ?? shells[0];
    }

    /// <summary>
    /// Builds a profile without any existence check, so GetDefaultShell returns a profile even when
    /// discovery found none.
    /// </summary>
    private TerminalShellProfile FallbackShell()
    {
        if (_isWindows)
            return new TerminalShellProfile(CmdId, "Command Prompt", Quote("cmd.exe"));

        var path = _isMac ? "/bin/zsh" : "/bin/bash";
        // Id and display name are both the file name, e.g. bash for /bin/bash, unlike the POSIX
        // list, whose ids are full paths.
        return new TerminalShellProfile(Path.GetFileName(path), Path.GetFileName(path), path);
    }

    private IReadOnlyList<TerminalShellProfile> GetWindowsShells()
    {
        var shells = new List<TerminalShellProfile>();
        // Falls back to C:\Windows\System32 when SystemRoot is unset; the Windows PowerShell, cmd
        // and WSL probes share this folder.
        var system32 = Path.Combine(_getEnv("SystemRoot") ?? @"C:\Windows", "System32");

        // PATH is searched before the default PowerShell 7 folder, so a pwsh found on PATH is the
        // one listed.
        var pwsh = FindOnPath("pwsh.exe") ?? FirstExisting(
            Path.Combine(_getEnv("ProgramFiles") ?? @"C:\Program Files", "PowerShell", "7", "pwsh.exe"));
        if (pwsh is not null)
            shells.Add(new TerminalShellProfile(PwshId, "PowerShell", Quote(pwsh)));

        var windowsPowerShell = Path.Combine(system32, "WindowsPowerShell", "v1.0", "powershell.exe");
        if (_fileExists(windowsPowerShell))
            shells.Add(new TerminalShellProfile(WindowsPowerShellId, "Windows PowerShell", Quote(windowsPowerShell)));

        var cmd = _getEnv("ComSpec");
        // ComSpec counts only if it names an existing file; otherwise System32\cmd.exe is tried,
        // and cmd is listed only if that exists.
        if (string.IsNullOrEmpty(cmd) || !_fileExists(cmd))
            cmd = Path.Combine(system32, "cmd.exe");
        if (_fileExists(cmd))
            shells.Add(new TerminalShellProfile(CmdId, "Command Prompt", Quote(cmd)));

        // Checks the 64-bit, current and x86 Program Files folders in that order, then derives the
        // location from git.exe on PATH.
        var gitBash = FirstExisting(
            Path.Combine(_getEnv("ProgramW6432") ?? @"C:\Program Files", "Git", "bin", "bash.exe"),
            Path.Combine(_getEnv("ProgramFiles") ?? @"C:\Program Files", "Git", "bin", "bash.exe"),
            Path.Combine(_getEnv("ProgramFiles(x86)") ?? @"C:\Program Files (x86)", "Git", "bin", "bash.exe"))
            ?? FindGitBashFromPath();
        if (gitBash is not null)
            shells.Add(new TerminalShellProfile(GitBashId, "Git Bash", Quote(gitBash) + " " + GitBashLoginArgs));

        var wsl = Path.Combine(system32, "wsl.exe");
        if (_fileExists(wsl))
            shells.Add(new TerminalShellProfile(WslId, "WSL", Quote(wsl)));

        // List order is pwsh, Windows PowerShell, cmd, Git Bash, WSL; it is the display order and
        // decides the default when cmd is absent.
        return shells;
    }

    private IReadOnlyList<TerminalShellProfile> GetPosixShells()
    {
        var shells = new List<TerminalShellProfile>();
        // seen drops a path listed twice, such as SHELL repeated in /etc/shells; usedNames spots
        // two shells that share a file name.
        var seen = new HashSet<string>(StringComparer.Ordinal);
        var usedNames = new HashSet<string>(StringComparer.Ordinal);

        void Add(string path)
        {
            if (string.IsNullOrEmpty(path) || !_fileExists(path) || !seen.Add(path))
                return;

            var name = Path.GetFileName(path);
            // The first shell with a given name keeps the bare name. Later ones add their folder,
            // e.g. /bin/bash, then /usr/bin/bash shown as "bash (/usr/bin)".
            var display = usedNames.Add(name) ? name : $"{name} ({Path.GetDirectoryName(path)})";
            shells.Add(new TerminalShellProfile(path, display, path));
        }

        // Added first so the user's own shell heads the list.
        Add(_getEnv("SHELL"));

        if (_fileExists("/etc/shells"))
        {
            foreach (var line in _readLines("/etc/shells"))
            {
                var trimmed = line.Trim();
                if (trimmed.Length > 0 && !trimmed.StartsWith("#", StringComparison.Ordinal))
                    Add(trimmed);
            }
        }

        // Even this fallback goes through Add, so it is listed only if the file exists.
        if (shells.Count == 0)
            Add(_isMac ? "/bin/zsh" : "/bin/bash");

        return shells;
    }

    /// <summary>
    /// Any read failure yields no lines, leaving SHELL and the fallback as the only sources.
    /// </summary>
    private static IEnumerable<string> ReadLinesSafe(string path)
    {
        try
        {
            return File.ReadAllLines(path);
        }
        catch (Exception)
        {
            return Array.Empty<string>();
        }
    }

    /// Walks PATH and returns the first `exe` that exists.
    private string? FindOnPath(string exe)
    {
        var path = _getEnv("PATH");
        if (string.IsNullOrEmpty(path))
            return null;

        // Empty segments, such as one left by a trailing separator, are skipped.
        foreach (var dir in path.Split(Path.PathSeparator))
        {
            if (string.IsNullOrEmpty(dir))
                continue;

            var candidate = Path.Combine(dir, exe);
            if (_fileExists(candidate))
                return candidate;
        }

        return null;
    }

    /// <summary>
    /// Stops at the first candidate that exists; returns null if none does.
    /// </summary>
    private string? FirstExisting(params string[] candidates)
        => candidates.FirstOrDefault(_fileExists);

    /// Git for Windows may be installed under a non-standard prefix; derive it from where git lives (…\cmd or …\bin → …\bin\bash.exe).
    private string? FindGitBashFromPath()
    {
        var git = FindOnPath("git.exe");
        if (git is null)
            return null;

        // Goes two levels up from git.exe, e.g. D:\Tools\Git\cmd\git.exe gives D:\Tools\Git. It is
        // null when git sits directly in a drive root.
        var root = Path.GetDirectoryName(Path.GetDirectoryName(git));
        if (string.IsNullOrEmpty(root))
            return null;

        var bash = Path.Combine(root, "bin", "bash.exe");
        return _fileExists(bash) ? bash : null;
    }

    /// <summary>
    /// Keeps paths containing spaces, like Program Files, as one token on the command line.
    /// </summary>
    private static string Quote(string path) => "\"" + path + "\"";
}
