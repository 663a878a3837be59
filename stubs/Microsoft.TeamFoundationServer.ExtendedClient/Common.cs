// Stand-in for the Team Foundation client SDK: exceptions, credentials and server paths.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security;

namespace Microsoft.TeamFoundation
{
    public class TeamFoundationServiceUnavailableException : Exception
    {
        public TeamFoundationServiceUnavailableException(string message) : base(message) { }
    }
}

namespace Microsoft.TeamFoundation.Common.Internal
{
    public static class UserNameUtil
    {
        /// <summary>Adds the machine's domain to a name that has none.</summary>
        public static string Complete(string userName) =>
            userName.Contains("\\") || userName.Contains("@") ? userName : Environment.UserDomainName + "\\" + userName;

        /// <summary>Splits "DOMAIN\user" or "user@domain" into its name and domain.</summary>
        public static void Parse(string fullName, out string userName, out string domain)
        {
            var slash = fullName.IndexOf('\\');
            var at = fullName.IndexOf('@');
            if (slash >= 0) { domain = fullName.Substring(0, slash); userName = fullName.Substring(slash + 1); }
            else if (at >= 0) { userName = fullName.Substring(0, at); domain = fullName.Substring(at + 1); }
            else { userName = fullName; domain = string.Empty; }
        }
    }
}

namespace Microsoft.TeamFoundation.VersionControl.Common
{
    public enum WorkspaceLocation { Server, Local }

    /// <summary>Server paths: "$/Project/folder/file", compared without case.</summary>
    public static class VersionControlPath
    {
        public const string RootFolder = "$/";

        public static string Combine(string parent, string relative)
        {
            if (string.IsNullOrEmpty(relative)) return parent;
            if (IsServerItem(relative)) return relative;
            return parent.TrimEnd('/') + "/" + relative.TrimStart('/');
        }

        public static bool IsServerItem(string path) => path != null && (path == "$" || path.StartsWith(RootFolder));

        public static bool IsSubItem(string item, string parent) =>
            string.Equals(item.TrimEnd('/'), parent.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
            || item.StartsWith(parent.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);

        public static bool IsValidPath(string path)
        {
            if (!IsServerItem(path)) return false;
            var segments = path.Substring(RootFolder.Length).Split('/');
            if (segments.Length == 1 && segments[0].Length == 0) return true;
            return segments.All(s => s.Length > 0 && !s.EndsWith(".") && s.Trim() == s
                                     && s.IndexOfAny("\"\\:<>|*?;$".ToCharArray()) < 0);
        }

        public static string GetFolderName(string path)
        {
            var index = path.TrimEnd('/').LastIndexOf('/');
            return index <= 1 ? RootFolder : path.Substring(0, index);
        }
    }
}

namespace Microsoft.VisualStudio.Services.Common
{
    public enum CachedCredentialsType { Windows, Federated, Other }

    public enum CredentialPromptType { PromptIfNeeded, DoNotPrompt }

    public abstract class VssCredentialsBase
    {
        protected VssCredentialsBase(NetworkCredential credential) { Credential = credential; }
        public NetworkCredential Credential { get; }
    }

    public sealed class WindowsCredential : VssCredentialsBase
    {
        public WindowsCredential(NetworkCredential credential) : base(credential) { }
    }

    public sealed class VssBasicCredential : VssCredentialsBase
    {
        public VssBasicCredential(NetworkCredential credential) : base(credential) { }
    }

    public class VssCredentials
    {
        public VssCredentials(WindowsCredential windows, VssBasicCredential federated = null)
        {
            Windows = windows;
            Federated = federated;
        }

        public WindowsCredential Windows { get; }
        public VssBasicCredential Federated { get; }
    }
}

namespace Microsoft.VisualStudio.Services.Client
{
    using System.Collections.Concurrent;
    using Microsoft.VisualStudio.Services.Common;

    public class VssClientCredentials : VssCredentials
    {
        internal static readonly ConcurrentDictionary<string, VssClientCredentials> Cache =
            new ConcurrentDictionary<string, VssClientCredentials>(StringComparer.OrdinalIgnoreCase);

        public VssClientCredentials(WindowsCredential windows, VssBasicCredential federated = null) : base(windows, federated) { }

        /// <summary>Credentials stored for the URI in this process, or null; this stand-in never prompts.</summary>
        public static VssClientCredentials LoadCachedCredentials(Uri uri, bool requireExactMatch, CredentialPromptType promptType)
        {
            if (uri == null) return null;
            if (Cache.TryGetValue(uri.AbsoluteUri, out var exact)) return exact;
            if (requireExactMatch) return null;
            return Cache.FirstOrDefault(p => uri.AbsoluteUri.StartsWith(p.Key, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }

    /// <summary>Keeps credentials in memory for this process (no operating-system store here).</summary>
    public class CredentialsCacheManager
    {
        public void StoreCredentials(Uri uri, string userName, SecureString password, CachedCredentialsType type, bool nonInteractive)
        {
            var credential = new NetworkCredential(userName, password);
            VssClientCredentials.Cache[uri.AbsoluteUri] = type == CachedCredentialsType.Windows
                ? new VssClientCredentials(new WindowsCredential(credential))
                : new VssClientCredentials(new WindowsCredential(new NetworkCredential()), new VssBasicCredential(credential));
        }
    }
}
