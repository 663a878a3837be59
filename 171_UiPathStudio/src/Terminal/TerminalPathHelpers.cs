using System;
using System.IO;
using System.Text;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// Path quoting + drive-letter translation for the shells we ship. The bash family (Git Bash,
    /// WSL bash) uses single quotes with the <c>'\''</c> escape for embedded quotes; PowerShell uses
    /// single quotes with every single-quote character (typographic variants included) doubled;
    /// cmd gets double quotes with embedded double quotes removed.
    /// </summary>
    internal static class TerminalPathHelpers
    {
        // Shell ids, compared by id rather than by executable path.
        const string WslShellId = "wsl";
        const string GitBashShellId = "git-bash";
        const string PwshShellId = "pwsh";
        const string WindowsPowerShellId = "windows-powershell";

        public static string QuoteForShell(string shellId, string path)
        {
            // Control characters are removed first so a pasted path cannot carry a newline or
            // escape that would run or alter a command.
            path = StripControlCharacters(path);

            if (shellId == WslShellId || shellId == GitBashShellId)
                return "'" + path.Replace("'", "'\\''") + "'";
            if (shellId == PwshShellId || shellId == WindowsPowerShellId)
                // PowerShell treats the ASCII single quote and its typographic variants as string
                // delimiters; doubling each one keeps a raw quote from closing the string.
                return "'" + EscapePowerShellSingleQuotes(path) + "'";
            // cmd has no quoting mechanism that survives pasting safely, so strip quote chars outright.
            return "\"" + path.Replace("\"", string.Empty) + "\"";
        }

        static string StripControlCharacters(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            var result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (!char.IsControl(c)) result.Append(c);
            }
            return result.ToString();
        }

        static string EscapePowerShellSingleQuotes(string value)
        {
            var result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                result.Append(c);
                // The quote is appended twice, so it’s becomes it’’s and stays inside the string.
                if (IsPowerShellSingleQuote(c)) result.Append(c);
            }
            return result.ToString();
        }

        static bool IsPowerShellSingleQuote(char c)
            => c == '\'' || (c >= '\u2018' && c <= '\u201b');

        public static string ToShellPath(string shellId, string path)
        {
            // Only WSL paths with a drive letter are translated; any other shell or a path shorter
            // than "C:x" is returned unchanged, with null turned into empty.
            if (shellId != WslShellId || path == null || path.Length < 3 || path[1] != ':')
                return path ?? string.Empty;
            // C:\Users\me → /mnt/c/Users/me; a bare "C:\" becomes "/mnt/c/".
            return $"/mnt/{char.ToLowerInvariant(path[0])}" + path.Substring(2).Replace('\\', '/');
        }

        public static string FromShellPath(string shellId, string path)
        {
            if (string.IsNullOrEmpty(path))
                return path ?? string.Empty;

            // Git Bash: /c/Users/... → C:\Users\...
            if (shellId == GitBashShellId && path.Length >= 3
                && path[0] == '/' && char.IsAsciiLetter(path[1]) && path[2] == '/')
            {
                return ToWindowsDrive(path[1], path.Substring(2));
            }

            // Only "/mnt/x/..." with a single-letter drive converts; "/mnt/c" with no trailing
            // slash is returned unchanged.
            if (shellId != WslShellId || !path.StartsWith("/mnt/", StringComparison.Ordinal)
                || path.Length < 7 || !char.IsAsciiLetter(path[5]) || path[6] != '/')
                return path;

            // /mnt/c/Users/... → C:\Users\...
            return ToWindowsDrive(path[5], path.Substring(6));
        }

        static string ToWindowsDrive(char drive, string rest)
        {
            char upper = char.ToUpperInvariant(drive);
            // The drive letter is upper-cased: ('c', "/Users") → "C:\Users".
            return $"{upper}:{rest.Replace('/', '\\')}";
        }

        /// <summary>
        /// Walks candidates in order and returns the first one that exists on disk, or empty string
        /// when none do.
        /// </summary>
        public static string FirstExistingDir(params string?[] candidates)
        {
            foreach (var path in candidates)
            {
                if (string.IsNullOrWhiteSpace(path))
                    continue;
                try
                {
                    if (Directory.Exists(path)) return path;
                }
                catch
                {
                    // ignore — treat inaccessible paths as "doesn't exist".
                }
            }
            return string.Empty;
        }
    }
}
