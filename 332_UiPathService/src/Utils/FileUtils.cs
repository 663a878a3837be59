/*
 * Stateless file-system helpers that add guards around .NET, NuGet and native calls. Directory
 * creation traces and swallows errors, file deletion checks existence first, and tree-deletion
 * messages are traced as one error. Text can also be written through a protected stream, and
 * environment variables expanded for a given Windows user.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using UiPath.Shared;

namespace UiPath.Service.Utils
{
    public static class FileUtils
    {
        public static void SafeCreateDirectory(string uriPath)
        {
            // A relative path makes the Uri constructor throw, and that error is traced and
            // swallowed like any other.
            try
            {
                if (string.IsNullOrEmpty(uriPath))
                {
                    return;
                }

                var uri = new Uri(uriPath, UriKind.Absolute);
                // Only file-scheme URIs lead to a directory; an http address, for example, is
                // skipped.
                if (uri.IsFile && !Directory.Exists(uriPath))
                {
                    _ = Directory.CreateDirectory(uriPath);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public static void CreateEmptyFile(string path)
        {
            // Writing zero bytes creates the file or truncates an existing one to empty.
            File.WriteAllBytes(path, Array.Empty<byte>());
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void DeleteDirectoryTree(string folder)
        {
            var logs = new List<string>();
            global::NuGet.Common.LocalResourceUtils.DeleteDirectoryTree(folder, logs);

            // The NuGet helper puts its messages in the list, which are joined one per line into a
            // single error trace.
            if (logs.Count > 0)
            {
                var logMessages = string.Join(Environment.NewLine, logs);
                Trace.TraceError($"DeleteDirectoryTree{Environment.NewLine}{logMessages}");
            }
        }

        public static void SaveProtected(string path, string content)
        {
            using var fs = UiPath.Robot.Core.ProtectedFileUtils.CreateProtectedFile(path);
            // Disposal runs in reverse order, so the writer flushes before the protected stream
            // closes.
            using var writer = new StreamWriter(fs);
            writer.Write(content);
        }

        [DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ExpandEnvironmentStringsForUser(IntPtr token, string source, StringBuilder destination, int size);

        public static string ExpandEnvironmentVariablesForUser(WindowsIdentity identity, string name)
        {
            // A capacity of 300 characters limits the expansion; a longer result makes the native
            // call fail and a Win32Exception is thrown.
            var destination = new StringBuilder(300);
            if (!ExpandEnvironmentStringsForUser(identity.Token, name, destination, destination.Capacity))
            {
                throw new Win32Exception();
            }

            return destination.ToString();
        }
    }
}
