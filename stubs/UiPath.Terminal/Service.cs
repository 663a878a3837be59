// Stand-in for the terminal library's service contract, its server-side wrapper around one
// terminal client, its IPC names and its log.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Terminal.Data;
using UiPath.Terminal.Enums;
using Log = UiPath.Terminal.Helpers.Log;

namespace UiPath.Terminal.Service
{
    public interface ITerminalService
    {
        Task<TerminalResultCode> Connect(ConnectionData connectionData, CommandOptions options, Message message, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> Disconnect(CommandOptions options, CancellationToken cancellationToken = default);
        Task<string> GetField(TerminalField criteria, CommandOptions options, CancellationToken cancellationToken = default);
        Task<ScreenData> GetScreen(CommandOptions options, CancellationToken cancellationToken = default);
        Task<string> GetScreenArea(TerminalField criteria, CommandOptions options, CancellationToken cancellationToken = default);
        Task<string> GetText(CommandOptions options, CancellationToken cancellationToken = default);
        Task<string> GetTextAtPosition(TerminalField criteria, int? length, CommandOptions options, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> MoveCursor(CursorPosition cursor, CommandOptions options, CancellationToken cancellationToken = default);
        Task<bool> Ping(CancellationToken cancellationToken = default);
        Task<TerminalResultCode> SendControlKey(ControlKey key, CommandOptions options, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> SendKeys(string keys, CommandOptions options, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> SetField(TerminalField criteria, string text, CommandOptions options, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> Shutdown(CommandOptions options, CancellationToken cancellationToken = default);
        Task<TerminalResultCode> WaitText(TerminalField criteria, string text, bool matchCase, CommandOptions options, CancellationToken cancellationToken = default);
        Task<Color> GetColorAtPosition(int row, int column, CommandOptions options, CancellationToken cancellationToken = default);
    }

    public interface ITerminalCallback
    {
        Task ConnectionChanged(ConnectionStatus status, TerminalResultCode resultCode);
    }

    public static class ServiceConfig
    {
        public static TimeSpan WcfReceiveTimeout { get; } = TimeSpan.FromMinutes(10);
        public static string GetServiceHostEndpointName(int processId) => "TerminalHost_" + processId;
        public static string GetSyncMutexName(int processId) => "TerminalHostSync_" + processId;
    }

    /// <summary>
    /// Runs the service calls on one terminal client; a client that throws is answered with the
    /// result code that it fails with, else Failure, and the callback hears how the connection
    /// went. A color that can't be read fails the call.
    /// </summary>
    public class TerminalServiceImpl
    {
        private readonly ITerminalClient _client;
        private readonly ITerminalCallback _callback;

        public TerminalServiceImpl(ITerminalClient client, ITerminalCallback callback)
        {
            _client = client;
            _callback = callback;
        }

        public TerminalResultCode Connect(ConnectionData connectionData, CommandOptions options)
        {
            var result = Run(() => _client.Connect(connectionData, options));
            _callback?.ConnectionChanged(result == TerminalResultCode.Success ? ConnectionStatus.Connected : ConnectionStatus.Error, result);
            return result;
        }

        public TerminalResultCode Disconnect(CommandOptions options)
        {
            var result = Run(() => _client.Disconnect(options));
            _callback?.ConnectionChanged(ConnectionStatus.Disconnected, result);
            return result;
        }

        public TerminalResultCode GetField(TerminalField criteria, CommandOptions options, out string text) => ReadText(() => _client.GetText(criteria.Row, criteria.Column, criteria.Length), out text);

        public TerminalResultCode GetScreenArea(TerminalField criteria, CommandOptions options, out string text) => ReadText(() => _client.GetText(criteria.Row, criteria.Column, criteria.Length), out text);

        public TerminalResultCode GetText(CommandOptions options, out string text) => ReadText(ScreenText, out text);

        public TerminalResultCode GetTextAtPosition(TerminalField criteria, int? length, CommandOptions options, out string text) => ReadText(() => _client.GetText(criteria.Row, criteria.Column, length ?? criteria.Length), out text);

        public ScreenData GetScreen(CommandOptions options)
        {
            try { return _client.GetScreen(); }
            catch (Exception ex) { Log.Instance.Error("GetScreen failed: {0}", ex); return new ScreenData { Error = ResultOf(ex) }; }
        }

        public TerminalResultCode MoveCursor(CursorPosition cursor, CommandOptions options) => Run(() => _client.MoveCursor(cursor.Row, cursor.Column));

        public TerminalResultCode SendControlKey(ControlKey key, CommandOptions options) => Run(() => _client.SendControlKey(key));

        public TerminalResultCode SendKeys(string keys, CommandOptions options) => Run(() => _client.SendKeys(keys));

        public TerminalResultCode SetField(TerminalField criteria, string text, CommandOptions options) => Run(() => _client.SetText(criteria.Row, criteria.Column, text));

        /// <summary>Polls the text at the field until it holds the wanted text or the timeout passes.</summary>
        public TerminalResultCode WaitText(TerminalField criteria, string text, bool matchCase, CommandOptions options)
        {
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var result = ReadText(() => criteria == null ? ScreenText() : _client.GetText(criteria.Row, criteria.Column, criteria.Length), out var current);
                if (result != TerminalResultCode.Success)
                    return result;
                if (current != null && current.IndexOf(text ?? string.Empty, comparison) >= 0)
                    return TerminalResultCode.Success;
                if (watch.ElapsedMilliseconds >= (options?.Timeout ?? 0))
                    return TerminalResultCode.Timeout;
                Thread.Sleep(100);
            }
        }

        public Color GetColorAtPosition(int row, int column, CommandOptions options) => _client.GetColor(row, column);

        public static TerminalResultCode Shutdown(CommandOptions options) => TerminalResultCode.Success;

        private static TerminalResultCode Run(Func<TerminalResultCode> call)
        {
            try { return call(); }
            catch (Exception ex) { Log.Instance.Error("Terminal call failed: {0}", ex); return ResultOf(ex); }
        }

        private static TerminalResultCode ReadText(Func<string> read, out string text)
        {
            text = string.Empty;
            try { text = read() ?? string.Empty; return TerminalResultCode.Success; }
            catch (Exception ex) { Log.Instance.Error("Terminal read failed: {0}", ex); return ResultOf(ex); }
        }

        /// <summary>The text of the screen; a screen that the client could not read fails with its error.</summary>
        private string ScreenText()
        {
            var screen = _client.GetScreen();
            return screen.Error == TerminalResultCode.Success ? screen.Text : throw new TerminalException(screen.Error);
        }

        private static TerminalResultCode ResultOf(Exception ex) => (ex as TerminalException)?.ResultCode ?? TerminalResultCode.Failure;
    }
}

namespace UiPath.Terminal.Helpers
{
    /// <summary>Writes to System.Diagnostics.Trace, so whatever listener the host adds gets it.</summary>
    public class Log
    {
        public static Log Instance { get; } = new Log();

        public void Trace(string format, params object[] args) => System.Diagnostics.Trace.TraceInformation(format, args);

        public void Error(string format, params object[] args) => System.Diagnostics.Trace.TraceError(format, args);
    }
}

namespace UiPath.Terminal.Properties
{
    public static class UiPath_Terminal
    {
        public static string UiPathInternalProvider => "built-in";
        public static string UiPathNewProvider => "built-in TT";
    }
}
