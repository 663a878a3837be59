using System;
using System.IO;
using System.Text;

namespace UiPath.Studio.App.FileSystem
{
    /// <summary>
    /// One process's lock on a folder (such as a project's, for the session that has it open): a lock
    /// file in the folder, kept open without write sharing while the lock is held, that holds the
    /// owner's process id. Disposing releases the lock and removes the file.
    /// </summary>
    public sealed class PathAccessLockService : IDisposable
    {
        public const string LockFileName = ".studio.lock";

        public delegate PathAccessLockService Factory(Func<string> getPath);

        private readonly Func<string> _getPath;
        private FileStream _lockStream;

        public PathAccessLockService(Func<string> getPath)
        {
            _getPath = getPath;
        }

        private string LockFilePath => Path.Combine(_getPath(), LockFileName);

        public bool IsLocked => _lockStream != null;

        /// <summary>Takes the lock; false when another holder has it.</summary>
        public bool TryLock()
        {
            if (_lockStream != null)
            {
                return true;
            }

            try
            {
                Directory.CreateDirectory(_getPath());
                var stream = new FileStream(LockFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                stream.SetLength(0);
                var owner = Encoding.UTF8.GetBytes(System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
                stream.Write(owner, 0, owner.Length);
                stream.Flush();
                _lockStream = stream;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The id of the process that holds the lock; null when no lock file or no id is there.</summary>
        public int? GetOwnerProcessId()
        {
            try
            {
                using var stream = new FileStream(LockFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using var reader = new StreamReader(stream, Encoding.UTF8);
                return int.TryParse(reader.ReadToEnd().Trim(), out var id) ? id : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            if (_lockStream == null)
            {
                return;
            }

            _lockStream.Dispose();
            _lockStream = null;
            try
            {
                File.Delete(LockFilePath);
            }
            catch (IOException)
            {
                // Another process took the lock in the meantime; its file stays.
            }
        }
    }
}
