using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace UiPath.Studio.Terminal.ConPTY
{
    /// <summary>
    /// A shell running in a Windows pseudo console (ConPTY): its input and output are the two pipe
    /// ends the console was created over. The environment is the inherited one without the
    /// nesting markers of a parent agent session, with the caller's variables on top. Elsewhere a
    /// shell gets a POSIX pseudo terminal (<see cref="PosixPseudoTerminalProcess"/>).
    /// </summary>
    internal sealed class PseudoConsoleProcess : ITerminalProcess
    {
        private readonly IntPtr _pseudoConsole;
        private readonly SafeWaitHandle _processHandle;
        private readonly IntPtr _threadHandle;
        private readonly RegisteredWaitHandle _exitWait;
        private int _consoleClosed;
        private bool _disposed;

        private PseudoConsoleProcess(IntPtr pseudoConsole, NativeMethods.PROCESS_INFORMATION info, Stream input, Stream output)
        {
            _pseudoConsole = pseudoConsole;
            _processHandle = new SafeWaitHandle(info.hProcess, ownsHandle: true);
            _threadHandle = info.hThread;
            ProcessId = info.dwProcessId;
            InputStream = input;
            OutputStream = output;
            // The console's output pipe stays open after the shell exits until the console is
            // closed, so the exit closes it and the reader sees the end of the stream.
            var exited = new ManualResetEvent(false) { SafeWaitHandle = _processHandle };
            _exitWait = ThreadPool.RegisterWaitForSingleObject(exited, (_, _) => CloseConsole(), null, Timeout.Infinite, executeOnlyOnce: true);
        }

        public int ProcessId { get; }

        public bool HasExited => NativeMethods.WaitForSingleObject(_processHandle, 0) == 0;

        public Stream InputStream { get; }

        public Stream OutputStream { get; }

        public static ITerminalProcess Start(
            string command,
            string workingDirectory,
            short columns,
            short rows,
            IReadOnlyDictionary<string, string> environment = null,
            IReadOnlyList<string> arguments = null)
        {
            var variables = new Dictionary<string, string>(OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            AgentSessionEnvironment.CopyCurrentEnvironment(variables);
            AgentSessionEnvironment.StripNestingMarkers(variables);
            AgentSessionEnvironment.ApplyOverrides(variables, environment);

            if (!OperatingSystem.IsWindows())
                return PosixPseudoTerminalProcess.Start(command, workingDirectory, columns, rows, variables, arguments);

            var commandLine = new StringBuilder(command);
            foreach (var argument in arguments ?? Array.Empty<string>())
                commandLine.Append(' ').Append(QuoteArgument(argument));

            Check(NativeMethods.CreatePipe(out var inputRead, out var inputWrite, IntPtr.Zero, 0));
            Check(NativeMethods.CreatePipe(out var outputRead, out var outputWrite, IntPtr.Zero, 0));
            var result = NativeMethods.CreatePseudoConsole(new NativeMethods.COORD { X = columns, Y = rows }, inputRead, outputWrite, 0, out var pseudoConsole);
            // The console holds its own copies of its pipe ends.
            inputRead.Dispose();
            outputWrite.Dispose();
            if (result != 0)
            {
                inputWrite.Dispose();
                outputRead.Dispose();
                Marshal.ThrowExceptionForHR(result);
            }

            var attributes = IntPtr.Zero;
            try
            {
                var size = IntPtr.Zero;
                NativeMethods.InitializeProcThreadAttributeList(IntPtr.Zero, 1, 0, ref size);
                attributes = Marshal.AllocHGlobal(size);
                Check(NativeMethods.InitializeProcThreadAttributeList(attributes, 1, 0, ref size));
                Check(NativeMethods.UpdateProcThreadAttribute(attributes, 0, NativeMethods.PROC_THREAD_ATTRIBUTE_PSEUDOCONSOLE,
                    pseudoConsole, (IntPtr)IntPtr.Size, IntPtr.Zero, IntPtr.Zero));

                var startupInfo = new NativeMethods.STARTUPINFOEX { lpAttributeList = attributes };
                startupInfo.StartupInfo.cb = Marshal.SizeOf<NativeMethods.STARTUPINFOEX>();

                // The block is sorted by name, as Windows expects.
                var block = new StringBuilder();
                foreach (var pair in variables.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                    block.Append(pair.Key).Append('=').Append(pair.Value).Append('\0');
                block.Append('\0');

                Check(NativeMethods.CreateProcess(null, commandLine, IntPtr.Zero, IntPtr.Zero, false,
                    NativeMethods.EXTENDED_STARTUPINFO_PRESENT | NativeMethods.CREATE_UNICODE_ENVIRONMENT,
                    block.ToString(), string.IsNullOrEmpty(workingDirectory) ? null : workingDirectory,
                    ref startupInfo, out var info));

                return new PseudoConsoleProcess(
                    pseudoConsole,
                    info,
                    new FileStream(inputWrite, FileAccess.Write, 1),
                    new FileStream(outputRead, FileAccess.Read, 1));
            }
            catch
            {
                NativeMethods.ClosePseudoConsole(pseudoConsole);
                inputWrite.Dispose();
                outputRead.Dispose();
                throw;
            }
            finally
            {
                if (attributes != IntPtr.Zero)
                {
                    NativeMethods.DeleteProcThreadAttributeList(attributes);
                    Marshal.FreeHGlobal(attributes);
                }
            }
        }

        public void Resize(short columns, short rows)
        {
            var result = NativeMethods.ResizePseudoConsole(_pseudoConsole, new NativeMethods.COORD { X = columns, Y = rows });
            if (result != 0)
                Marshal.ThrowExceptionForHR(result);
        }

        /// <summary>
        /// Reads the shell's current folder from its process parameters (same bitness only); null
        /// when it can't be read.
        /// </summary>
        public string GetCurrentDirectory()
        {
            if (_disposed || HasExited)
                return null;

            var info = new NativeMethods.PROCESS_BASIC_INFORMATION();
            if (NativeMethods.NtQueryInformationProcess(_processHandle, 0, ref info, Marshal.SizeOf(info), out _) != 0)
                return null;

            // Offsets of PEB.ProcessParameters, of CurrentDirectory.DosPath in the parameters, and of
            // the buffer in that UNICODE_STRING.
            var wide = IntPtr.Size == 8;
            var parameters = ReadPointer(info.PebBaseAddress + (wide ? 0x20 : 0x10));
            if (parameters == IntPtr.Zero)
                return null;

            var dosPath = parameters + (wide ? 0x38 : 0x24);
            var length = ReadBytes(dosPath, 2);
            var buffer = ReadPointer(dosPath + (wide ? 8 : 4));
            if (length is null || buffer == IntPtr.Zero)
                return null;

            var text = ReadBytes(buffer, BitConverter.ToUInt16(length, 0));
            return text is null ? null : Encoding.Unicode.GetString(text);
        }

        private IntPtr ReadPointer(IntPtr address)
        {
            var bytes = ReadBytes(address, IntPtr.Size);
            return bytes is null ? IntPtr.Zero : IntPtr.Size == 8 ? (IntPtr)BitConverter.ToInt64(bytes, 0) : (IntPtr)BitConverter.ToInt32(bytes, 0);
        }

        private byte[] ReadBytes(IntPtr address, int count)
        {
            var bytes = new byte[count];
            return NativeMethods.ReadProcessMemory(_processHandle, address, bytes, (IntPtr)count, out var read) && read == (IntPtr)count ? bytes : null;
        }

        /// <summary>Whether any process names the shell as its parent.</summary>
        public bool HasRunningChildProcess()
        {
            if (_disposed || HasExited)
                return false;

            using var snapshot = NativeMethods.CreateToolhelp32Snapshot(NativeMethods.TH32CS_SNAPPROCESS, 0);
            if (snapshot.IsInvalid)
                return false;

            var entry = new NativeMethods.PROCESSENTRY32 { dwSize = Marshal.SizeOf<NativeMethods.PROCESSENTRY32>() };
            for (var more = NativeMethods.Process32First(snapshot, ref entry); more; more = NativeMethods.Process32Next(snapshot, ref entry))
            {
                if (entry.th32ParentProcessID == ProcessId && entry.th32ProcessID != ProcessId)
                    return true;
            }

            return false;
        }

        public int? GetExitCode() => null;

        private void CloseConsole()
        {
            // Closing the console ends the shell if it still runs, and ends the output stream.
            if (Interlocked.Exchange(ref _consoleClosed, 1) == 0)
                NativeMethods.ClosePseudoConsole(_pseudoConsole);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _exitWait.Unregister(null);
            InputStream.Dispose();
            // Closing can wait for the console's last output, so the reader is left to drain it.
            Task.Run(() =>
            {
                CloseConsole();
                OutputStream.Dispose();
                _processHandle.Dispose();
                NativeMethods.CloseHandle(_threadHandle);
            });
        }

        private static void Check(bool succeeded)
        {
            if (!succeeded)
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        /// <summary>Quotes one argument the way the command-line parser of a Windows program reads it back.</summary>
        private static string QuoteArgument(string argument)
        {
            if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return argument;

            var quoted = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Backslashes before a quote are doubled, and the quote escaped.
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
                backslashes = 0;
            }

            return quoted.Append('\\', backslashes * 2).Append('"').ToString();
        }

        private static class NativeMethods
        {
            public const uint EXTENDED_STARTUPINFO_PRESENT = 0x00080000;
            public const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
            public const uint TH32CS_SNAPPROCESS = 0x00000002;
            public static readonly IntPtr PROC_THREAD_ATTRIBUTE_PSEUDOCONSOLE = (IntPtr)0x00020016;

            [StructLayout(LayoutKind.Sequential)]
            public struct COORD
            {
                public short X;
                public short Y;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct STARTUPINFO
            {
                public int cb;
                public string lpReserved;
                public string lpDesktop;
                public string lpTitle;
                public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
                public short wShowWindow, cbReserved2;
                public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct STARTUPINFOEX
            {
                public STARTUPINFO StartupInfo;
                public IntPtr lpAttributeList;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct PROCESS_INFORMATION
            {
                public IntPtr hProcess;
                public IntPtr hThread;
                public int dwProcessId;
                public int dwThreadId;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct PROCESS_BASIC_INFORMATION
            {
                public IntPtr ExitStatus;
                public IntPtr PebBaseAddress;
                public IntPtr AffinityMask;
                public IntPtr BasePriority;
                public IntPtr UniqueProcessId;
                public IntPtr InheritedFromUniqueProcessId;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct PROCESSENTRY32
            {
                public int dwSize;
                public int cntUsage;
                public int th32ProcessID;
                public IntPtr th32DefaultHeapID;
                public int th32ModuleID;
                public int cntThreads;
                public int th32ParentProcessID;
                public int pcPriClassBase;
                public int dwFlags;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szExeFile;
            }

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CreatePipe(out SafeFileHandle readPipe, out SafeFileHandle writePipe, IntPtr attributes, int size);

            [DllImport("kernel32.dll")]
            public static extern int CreatePseudoConsole(COORD size, SafeFileHandle input, SafeFileHandle output, uint flags, out IntPtr pseudoConsole);

            [DllImport("kernel32.dll")]
            public static extern int ResizePseudoConsole(IntPtr pseudoConsole, COORD size);

            [DllImport("kernel32.dll")]
            public static extern void ClosePseudoConsole(IntPtr pseudoConsole);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool InitializeProcThreadAttributeList(IntPtr list, int count, int flags, ref IntPtr size);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool UpdateProcThreadAttribute(IntPtr list, uint flags, IntPtr attribute, IntPtr value, IntPtr size, IntPtr previousValue, IntPtr returnSize);

            [DllImport("kernel32.dll")]
            public static extern void DeleteProcThreadAttributeList(IntPtr list);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateProcessW")]
            public static extern bool CreateProcess(string applicationName, StringBuilder commandLine, IntPtr processAttributes, IntPtr threadAttributes,
                bool inheritHandles, uint creationFlags, string environment, string currentDirectory, ref STARTUPINFOEX startupInfo, out PROCESS_INFORMATION processInformation);

            [DllImport("kernel32.dll")]
            public static extern uint WaitForSingleObject(SafeWaitHandle handle, uint milliseconds);

            [DllImport("kernel32.dll")]
            public static extern bool CloseHandle(IntPtr handle);

            [DllImport("ntdll.dll")]
            public static extern int NtQueryInformationProcess(SafeWaitHandle process, int infoClass, ref PROCESS_BASIC_INFORMATION info, int size, out int returnLength);

            [DllImport("kernel32.dll")]
            public static extern bool ReadProcessMemory(SafeWaitHandle process, IntPtr address, byte[] buffer, IntPtr size, out IntPtr read);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern SafeFileHandle CreateToolhelp32Snapshot(uint flags, int processId);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32FirstW")]
            public static extern bool Process32First(SafeFileHandle snapshot, ref PROCESSENTRY32 entry);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32NextW")]
            public static extern bool Process32Next(SafeFileHandle snapshot, ref PROCESSENTRY32 entry);
        }
    }
}
