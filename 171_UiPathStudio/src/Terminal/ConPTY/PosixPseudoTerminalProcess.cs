using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace UiPath.Studio.Terminal.ConPTY
{
    /// <summary>
    /// A shell running on a POSIX pseudo terminal (Linux and macOS): spawned as the leader of a new
    /// session whose standard streams are the terminal's secondary end, while input and output go
    /// through the primary end.
    /// </summary>
    internal sealed class PosixPseudoTerminalProcess : ITerminalProcess
    {
        private static readonly bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        private static readonly int O_RDWR = 2;
        private static readonly int O_NOCTTY = IsMac ? 0x20000 : 0x100;
        private static readonly ulong TIOCSWINSZ = IsMac ? 0x80087467UL : 0x5414UL;
        private const short POSIX_SPAWN_SETSIGDEF = 0x04;
        private const short POSIX_SPAWN_SETSIGMASK = 0x08;
        private static readonly short POSIX_SPAWN_SETSID = (short)(IsMac ? 0x400 : 0x80);
        private const int SIGHUP = 1;
        private const int WNOHANG = 1;

        private readonly int _primary;
        private bool _exited;
        private bool _disposed;

        private PosixPseudoTerminalProcess(int primary, int processId)
        {
            _primary = primary;
            ProcessId = processId;
            OutputStream = new DescriptorStream(primary);
            InputStream = new DescriptorStream(Check(dup(primary)));
        }

        public int ProcessId { get; }

        // Reaps the shell once it has ended; a wait that fails means it is gone as well.
        public bool HasExited => _exited || (_exited = waitpid(ProcessId, out _, WNOHANG) != 0);

        public Stream InputStream { get; }

        public Stream OutputStream { get; }

        /// <param name="environment">the whole environment of the shell.</param>
        public static ITerminalProcess Start(
            string command,
            string workingDirectory,
            short columns,
            short rows,
            IDictionary<string, string> environment,
            IReadOnlyList<string> arguments)
        {
            var argv = SplitCommandLine(command).Concat(arguments ?? Array.Empty<string>()).ToList();
            if (argv.Count == 0)
                throw new ArgumentException("No command to start.", nameof(command));

            // Programs on a terminal read its type from TERM.
            if (!environment.ContainsKey("TERM"))
                environment["TERM"] = "xterm-256color";
            var envp = environment.Select(pair => pair.Key + "=" + pair.Value).Append(null).ToArray();

            var primary = Check(posix_openpt(O_RDWR | O_NOCTTY));
            var fileActions = Marshal.AllocHGlobal(512);
            var attributes = Marshal.AllocHGlobal(1024);
            try
            {
                Check(grantpt(primary));
                Check(unlockpt(primary));
                var name = new StringBuilder(256);
                CheckResult(ptsname_r(primary, name, (IntPtr)name.Capacity));
                var size = new WinSize { Rows = (ushort)rows, Columns = (ushort)columns };
                Check(ioctl(primary, TIOCSWINSZ, ref size));

                CheckResult(posix_spawn_file_actions_init(fileActions));
                CheckResult(posix_spawn_file_actions_addclose(fileActions, primary));
                // Opened by the new session's leader, the secondary end becomes its controlling terminal.
                CheckResult(posix_spawn_file_actions_addopen(fileActions, 0, name.ToString(), O_RDWR, 0));
                CheckResult(posix_spawn_file_actions_adddup2(fileActions, 0, 1));
                CheckResult(posix_spawn_file_actions_adddup2(fileActions, 0, 2));
                if (!string.IsNullOrEmpty(workingDirectory))
                    CheckResult(posix_spawn_file_actions_addchdir_np(fileActions, workingDirectory));

                CheckResult(posix_spawnattr_init(attributes));
                var signals = Marshal.AllocHGlobal(256);
                try
                {
                    // No signal blocked, every signal at its default.
                    sigemptyset(signals);
                    CheckResult(posix_spawnattr_setsigmask(attributes, signals));
                    sigfillset(signals);
                    CheckResult(posix_spawnattr_setsigdefault(attributes, signals));
                }
                finally
                {
                    Marshal.FreeHGlobal(signals);
                }

                CheckResult(posix_spawnattr_setflags(attributes, (short)(POSIX_SPAWN_SETSID | POSIX_SPAWN_SETSIGMASK | POSIX_SPAWN_SETSIGDEF)));
                CheckResult(posix_spawnp(out var pid, argv[0], fileActions, attributes, argv.Append(null).ToArray(), envp));
                return new PosixPseudoTerminalProcess(primary, pid);
            }
            catch
            {
                close(primary);
                throw;
            }
            finally
            {
                posix_spawn_file_actions_destroy(fileActions);
                posix_spawnattr_destroy(attributes);
                Marshal.FreeHGlobal(fileActions);
                Marshal.FreeHGlobal(attributes);
            }
        }

        public void Resize(short columns, short rows)
        {
            var size = new WinSize { Rows = (ushort)rows, Columns = (ushort)columns };
            Check(ioctl(_primary, TIOCSWINSZ, ref size));
        }

        /// <summary>The shell's current folder (Linux); null elsewhere or once it has exited.</summary>
        public string GetCurrentDirectory()
        {
            if (_disposed || IsMac || HasExited)
                return null;

            var buffer = new byte[4096];
            var length = readlink($"/proc/{ProcessId}/cwd", buffer, (IntPtr)buffer.Length).ToInt64();
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, (int)length) : null;
        }

        /// <summary>
        /// Whether any process names the shell as its parent (Linux); elsewhere, whether a job holds
        /// the terminal's foreground, which at a prompt the shell's own process group does.
        /// </summary>
        public bool HasRunningChildProcess()
        {
            if (_disposed || HasExited)
                return false;

            if (IsMac)
            {
                var group = tcgetpgrp(_primary);
                return group > 0 && group != ProcessId;
            }

            var parent = ProcessId.ToString(CultureInfo.InvariantCulture);
            foreach (var directory in Directory.EnumerateDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(directory), out _))
                    continue;

                try
                {
                    // "pid (name) state ppid ...": the name may hold spaces or parentheses itself.
                    var stat = File.ReadAllText(Path.Combine(directory, "stat"));
                    var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    if (fields.Length > 1 && fields[1] == parent)
                        return true;
                }
                catch (IOException)
                {
                    // The process ended while the list was read.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            return false;
        }

        public int? GetExitCode() => null;

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            // Closing the primary end hangs up the terminal; the signal is sent as well in case
            // another process still holds it open.
            InputStream.Dispose();
            OutputStream.Dispose();
            if (!HasExited)
            {
                kill(ProcessId, SIGHUP);
                Task.Run(() => waitpid(ProcessId, out _, 0));
            }
        }

        /// <summary>Splits a command line at blanks outside double or single quotes.</summary>
        private static IEnumerable<string> SplitCommandLine(string commandLine)
        {
            var current = new StringBuilder();
            var inWord = false;
            char quote = '\0';
            foreach (var c in commandLine ?? string.Empty)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    else
                        current.Append(c);
                }
                else if (c is '"' or '\'')
                {
                    quote = c;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (inWord)
                        yield return current.ToString();
                    current.Clear();
                    inWord = false;
                }
                else
                {
                    current.Append(c);
                    inWord = true;
                }
            }

            if (inWord)
                yield return current.ToString();
        }

        private static int Check(int result)
        {
            if (result < 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return result;
        }

        // The posix_spawn family returns the error number instead of setting errno.
        private static void CheckResult(int error)
        {
            if (error != 0)
                throw new Win32Exception(error);
        }

        /// <summary>Reads and writes a file descriptor directly.</summary>
        private sealed class DescriptorStream : Stream
        {
            private const int EINTR = 4;
            private const int EIO = 5;
            private int _fd;

            public DescriptorStream(int fd) => _fd = fd;

            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (true)
                {
                    var read = Transfer(read_fd, buffer, offset, count);
                    if (read >= 0)
                        return (int)read;

                    var error = Marshal.GetLastWin32Error();
                    // The primary end reads EIO once no process holds the secondary end open.
                    if (error == EIO)
                        return 0;
                    if (error != EINTR)
                        throw new IOException(new Win32Exception(error).Message);
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                while (count > 0)
                {
                    var written = Transfer(write_fd, buffer, offset, count);
                    if (written < 0)
                    {
                        var error = Marshal.GetLastWin32Error();
                        if (error == EINTR)
                            continue;
                        throw new IOException(new Win32Exception(error).Message);
                    }

                    offset += (int)written;
                    count -= (int)written;
                }
            }

            private long Transfer(Func<int, IntPtr, IntPtr, IntPtr> call, byte[] buffer, int offset, int count)
            {
                var pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    return call(Descriptor, pinned.AddrOfPinnedObject() + offset, (IntPtr)count).ToInt64();
                }
                finally
                {
                    pinned.Free();
                }
            }

            private int Descriptor => _fd >= 0 ? _fd : throw new ObjectDisposedException(nameof(DescriptorStream));

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                var fd = Interlocked.Exchange(ref _fd, -1);
                if (fd >= 0)
                    close(fd);
                base.Dispose(disposing);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinSize
        {
            public ushort Rows;
            public ushort Columns;
            public ushort Width;
            public ushort Height;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern int ptsname_r(int fd, StringBuilder buffer, IntPtr length);
        [DllImport("libc", SetLastError = true)] private static extern int ioctl(int fd, ulong request, ref WinSize size);
        [DllImport("libc", SetLastError = true)] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", EntryPoint = "read", SetLastError = true)] private static extern IntPtr read_fd(int fd, IntPtr buffer, IntPtr count);
        [DllImport("libc", EntryPoint = "write", SetLastError = true)] private static extern IntPtr write_fd(int fd, IntPtr buffer, IntPtr count);
        [DllImport("libc")] private static extern int tcgetpgrp(int fd);
        [DllImport("libc")] private static extern int kill(int pid, int signal);
        [DllImport("libc")] private static extern int waitpid(int pid, out int status, int options);
        [DllImport("libc")] private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);
        [DllImport("libc")] private static extern int sigemptyset(IntPtr set);
        [DllImport("libc")] private static extern int sigfillset(IntPtr set);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_init(IntPtr actions);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_destroy(IntPtr actions);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_addclose(IntPtr actions, int fd);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_addopen(IntPtr actions, int fd, string path, int flags, int mode);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_adddup2(IntPtr actions, int fd, int newFd);
        [DllImport("libc")] private static extern int posix_spawn_file_actions_addchdir_np(IntPtr actions, string path);
        [DllImport("libc")] private static extern int posix_spawnattr_init(IntPtr attributes);
        [DllImport("libc")] private static extern int posix_spawnattr_destroy(IntPtr attributes);
        [DllImport("libc")] private static extern int posix_spawnattr_setflags(IntPtr attributes, short flags);
        [DllImport("libc")] private static extern int posix_spawnattr_setsigmask(IntPtr attributes, IntPtr signals);
        [DllImport("libc")] private static extern int posix_spawnattr_setsigdefault(IntPtr attributes, IntPtr signals);
        [DllImport("libc")] private static extern int posix_spawnp(out int pid, string file, IntPtr actions, IntPtr attributes, string[] argv, string[] envp);
    }
}
