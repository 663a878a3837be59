using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// Owns one shell process started lazily at the first usable size, streams its output as Base64
    /// and reports OSC markers; an external session only carries an id.
    /// </summary>
    internal sealed class TerminalSession : IDisposable
    {
        readonly ITerminalProcessFactory _processFactory;
        readonly string _command;
        readonly string _workingDirectory;
        readonly IReadOnlyDictionary<string, string> _environment;
        readonly IReadOnlyList<string> _arguments;
        readonly bool _external;

        ITerminalProcess _process;
        Task _readTask;
        short _cols;
        short _rows;
        bool _disposed;
        int _pendingInputBytes;

        /// <summary>
        /// Input typed before the shell starts is buffered up to 1 MiB; once that is reached,
        /// further writes are dropped.
        /// </summary>
        const int MaxPendingInputBytes = 1024 * 1024;
        readonly List<byte[]> _pendingInput = new List<byte[]>();
        // Only owned and mutated from the single ReadOutputLoop task, so no lock is required.
        readonly TerminalOutputScanner _outputScanner = new();

        public string Id { get; }

        public bool IsExternal => _external;

        public event Action<string> OutputProduced;

        public event Action<TerminalMarker> MarkerProduced;

        public event Action Exited;

        public TerminalSession(
            string id,
            ITerminalProcessFactory processFactory,
            string command,
            string workingDirectory,
            IReadOnlyDictionary<string, string> environment = null,
            IReadOnlyList<string> arguments = null)
        {
            Id = id;
            _processFactory = processFactory;
            _command = command;
            _workingDirectory = workingDirectory;
            _environment = environment;
            _arguments = arguments;
        }

        /// <summary>
        /// Creates an external session: it owns no process, so it never starts, resizes or
        /// writes to one.
        /// </summary>
        public TerminalSession(string id)
        {
            Id = id;
            _command = string.Empty;
            _workingDirectory = string.Empty;
            _external = true;
        }

        public void HandleResize(int cols, int rows)
        {
            // An external session has no process behind it.
            if (_external)
                return;

            // Zero, negative or oversized reports are ignored, so the process is never started or
            // resized with an invalid size, and the values always fit a short.
            bool geometryKnown = cols > 0 && rows > 0 && cols < 1000 && rows < 1000;

            // Only persist geometry for plausible (non-zero, bounded) reports.
            if (geometryKnown)
            {
                _cols = (short)cols;
                _rows = (short)rows;
            }

            // The process starts only once a valid size is known, because the pseudo console needs
            // its dimensions at creation.
            if (_process == null && geometryKnown && !_disposed && _processFactory != null)
            {
                // First usable resize → start the shell at that size, begin reading its output
                // and send any input typed before the process existed.
                try
                {
                    Trace.TraceInformation($"[Terminal:{Id}] First resize → starting: {_command} in {_workingDirectory} at {_cols}x{_rows}");
                    _process = _processFactory.Start(_command, _workingDirectory, _cols, _rows, _environment, _arguments);
                    Trace.TraceInformation($"[Terminal:{Id}] Process started, PID={_process.ProcessId}");
                    StartReading();
                    // Buffered input is sent after reading begins, so the shell's replies are
                    // captured.
                    FlushPendingInput();
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"[Terminal:{Id}] Failed to start process: {ex}");
                    // A start failure is shown in the pane as red text instead of being thrown to
                    // the resize caller.
                    EmitText("\r\n\x1b[31mFailed to start process: " + ex.Message + "\x1b[0m\r\n");
                }
            }
            else if (_process != null && !_process.HasExited && geometryKnown)
            {
                try
                {
                    _process.Resize(_cols, _rows);
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"[Terminal:{Id}] Error resizing console: {ex}");
                }
            }
        }

        public string GetCurrentDirectory()
        {
            // External sessions own no process, so there is no directory to report.
            return _external ? null : _process?.GetCurrentDirectory();
        }

        /// <summary>
        /// Process id of this session's shell, or null when no process is running yet or the
        /// session is external.
        /// </summary>
        public int? GetProcessId()
        {
            return _external ? null : _process?.ProcessId;
        }

        /// <summary>
        /// Exit code of this session's shell process, or null while it is still running (or for
        /// sessions we do not own).
        /// </summary>
        public int? GetExitCode()
        {
            return _external ? null : _process?.GetExitCode();
        }

        /// <summary>
        /// Whether the shell process owns a descendant besides itself — a synchronous launch,
        /// compiler, or other running process. False when the shell is merely sitting at a prompt.
        /// </summary>
        public bool HasRunningChildProcess()
        {
            // External sessions own no process tree, so they answer false.
            return !_external && !_disposed && (_process?.HasRunningChildProcess() ?? false);
        }

        public void WriteInput(byte[] data)
        {
            if (_external || _disposed || data == null || data.Length == 0)
                return;

            if (_process == null)
            {
                // The check happens before adding, so one write may take the buffer past the
                // limit.
                if (_pendingInputBytes < MaxPendingInputBytes)
                {
                    _pendingInput.Add(data);
                    _pendingInputBytes += data.Length;
                }
                return;
            }

            WriteToProcess(data);
        }

        void WriteToProcess(byte[] data)
        {
            // Writes to an exited process are ignored; write errors are only traced.
            if (_process == null || _process.HasExited)
                return;

            try
            {
                _process.InputStream.Write(data, 0, data.Length);
                _process.InputStream.Flush();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal:{Id}] Error writing to process: {ex}");
            }
        }

        void FlushPendingInput()
        {
            if (_pendingInput.Count == 0)
                return;

            foreach (var data in _pendingInput)
                WriteToProcess(data);

            _pendingInput.Clear();
            _pendingInputBytes = 0;
        }

        void StartReading()
        {
            _readTask = Task.Run(() => ReadOutputLoop());
        }

        void ReadOutputLoop()
        {
            byte[] buffer = new byte[4096];
            try
            {
                var stream = _process.OutputStream;
                while (true)
                {
                    int read;
                    try
                    {
                        read = stream.Read(buffer, 0, buffer.Length);
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    catch (IOException ex)
                    {
                        Trace.TraceInformation($"[Terminal:{Id}] Read error (likely child exit): {ex.Message}");
                        break;
                    }

                    // A zero-byte read means the pseudo console closed, which ends the loop.
                    if (read == 0)
                        break;

                    // Markers are scanned before the chunk is raised, so marker listeners hear
                    // about a chunk no later than its output.
                    ScanForMarkers(buffer, read);
                    var encoded = Convert.ToBase64String(buffer, 0, read);
                    OutputProduced?.Invoke(encoded);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal:{Id}] Error reading from process: {ex}");
            }

            // Exited is raised exactly once when the loop ends, whether by end of stream, a read
            // error or disposal.
            try { Exited?.Invoke(); }
            catch (Exception ex) { Trace.TraceInformation($"[Terminal:{Id}] Error raising Exited: {ex}"); }
        }

        // The scan reads the raw bytes without changing them, so the output handed to
        // OutputProduced is unaffected.
        void ScanForMarkers(byte[] buffer, int count)
        {
            // With no marker listener the scan is skipped; sequences spanning such a gap may then
            // be missed.
            if (MarkerProduced == null)
                return;

            try
            {
                var markers = _outputScanner.Scan(buffer, count);
                for (var index = 0; index < markers.Count; index++)
                {
                    MarkerProduced?.Invoke(markers[index]);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal:{Id}] Error scanning output for markers: {ex}");
            }
        }

        void EmitText(string text)
        {
            // Local messages go through the same Base64 channel as process output, so consumers
            // handle both alike.
            OutputProduced?.Invoke(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
        }

        // Repeated calls are safe.
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            // The read task is not awaited; disposing the process ends its stream, and the loop
            // then exits and raises Exited.
            _readTask = null;
            _process?.Dispose();
        }
    }
}
