// Stand-in for the terminal library's clients. The emulators of other vendors are programs that
// this machine does not have: every call of their clients answers ProviderNotAvailable (a read
// that has no result code fails with it). The TT client drives the terminal engine of
// Ralmera.TTermCore.
using System;
using Color = System.Drawing.Color;
using Ralmera.TTermCore;
using UiPath.Terminal.Data;
using UiPath.Terminal.Enums;

namespace UiPath.Terminal
{
    /// <summary>One terminal session; rows and columns are 1-based.</summary>
    public interface ITerminalClient
    {
        TerminalResultCode Connect(ConnectionData connectionData, CommandOptions options);
        TerminalResultCode Disconnect(CommandOptions options);
        ScreenData GetScreen();
        string GetText(int row, int column, int length);
        TerminalResultCode SetText(int row, int column, string text);
        TerminalResultCode MoveCursor(int row, int column);
        TerminalResultCode SendKeys(string keys);
        TerminalResultCode SendControlKey(ControlKey key);
        Color GetColor(int row, int column);
    }

    /// <summary>A client call that can only answer with a value fails with this result code.</summary>
    public class TerminalException : Exception
    {
        public TerminalException(TerminalResultCode resultCode) : base("The terminal answered " + resultCode + ".") => ResultCode = resultCode;

        public TerminalResultCode ResultCode { get; }
    }

    /// <summary>Plain stand-in for a client whose emulator is not installed.</summary>
    public abstract class UnavailableTerminal : ITerminalClient
    {
        private const TerminalResultCode NotAvailable = TerminalResultCode.ProviderNotAvailable;

        public TerminalResultCode Connect(ConnectionData connectionData, CommandOptions options) => NotAvailable;
        public TerminalResultCode Disconnect(CommandOptions options) => NotAvailable;
        public ScreenData GetScreen() => new ScreenData { Error = NotAvailable };
        public string GetText(int row, int column, int length) => throw new TerminalException(NotAvailable);
        public TerminalResultCode SetText(int row, int column, string text) => NotAvailable;
        public TerminalResultCode MoveCursor(int row, int column) => NotAvailable;
        public TerminalResultCode SendKeys(string keys) => NotAvailable;
        public TerminalResultCode SendControlKey(ControlKey key) => NotAvailable;
        public Color GetColor(int row, int column) => throw new TerminalException(NotAvailable);
    }

    public class UiPathTerminalTT : ITerminalClient
    {
        private TTSession _session;

        public TerminalResultCode Connect(ConnectionData connectionData, CommandOptions options)
        {
            _session = new TTermMgr().CreateSession();
            var rc = string.IsNullOrEmpty(connectionData.Profile) ? TTResult.TT_OK : _session.LoadProfileByName(connectionData.Profile);
            if (rc == TTResult.TT_OK)
                rc = _session.SessionStart();
            if (rc == TTResult.TT_OK)
                rc = _session.CommConnect();
            if (rc == TTResult.TT_OK)
                rc = _session.WaitForKbdReady((uint)options.Timeout);
            return Map(rc);
        }

        public TerminalResultCode Disconnect(CommandOptions options) => Map(_session.CommDisconnect());

        public ScreenData GetScreen()
        {
            Check(_session.DispGetImageInfo(out var info));
            var text = new System.Text.StringBuilder();
            for (int row = 1; row <= info.height; row++)
                text.AppendLine(GetText(row, 1, info.width));
            return new ScreenData { Error = TerminalResultCode.Success, Rows = info.height, Columns = info.width, Text = text.ToString() };
        }

        public string GetText(int row, int column, int length)
        {
            Check(_session.EmReadText(row - 1, column - 1, length, out var text));
            return text;
        }

        public TerminalResultCode SetText(int row, int column, string text) => Map(_session.EmWriteText(row - 1, column - 1, text));

        public TerminalResultCode MoveCursor(int row, int column) => Map(_session.DispSetCursorPos(row - 1, column - 1));

        public TerminalResultCode SendKeys(string keys) => Map(_session.KbdRaw(keys));

        public TerminalResultCode SendControlKey(ControlKey key) => Map(_session.KbdMacro("<" + key + ">"));

        public Color GetColor(int row, int column)
        {
            Check(_session.DispReadColors(row - 1, column - 1, 1, out var fg, out _));
            return Color.FromName(fg[0].ToString().Substring(3));
        }

        private static void Check(TTResult rc)
        {
            if (rc != TTResult.TT_OK)
                throw new InvalidOperationException("Terminal engine answered " + rc);
        }

        private static TerminalResultCode Map(TTResult rc) =>
            rc == TTResult.TT_OK ? TerminalResultCode.Success
            : rc == TTResult.TE_TIMEOUT ? TerminalResultCode.Timeout
            : rc == TTResult.TE_COMMS_NOTCONNECTED ? TerminalResultCode.ConnectionNotEstablished
            : TerminalResultCode.Failure;
    }
}

namespace UiPath.Terminal.Attachmate { public class AttachmateTerminal : UnavailableTerminal { } }
namespace UiPath.Terminal.AttachmateExtra { public class AttachmateExtraTerminal : UnavailableTerminal { } }
namespace UiPath.Terminal.BlueZone { public class BlueZoneTerminal : UnavailableTerminal { } }
namespace UiPath.Terminal.IBM { public class IBMTerminal : UnavailableTerminal { } }
namespace UiPath.Terminal.ReflectionUnix
{
    public class ReflectionUnixTerminal : UnavailableTerminal { }
    public class ReflectionIbmTerminal : UnavailableTerminal { }
}
namespace UiPath.Terminal.Generic.EHLLApi { public class EhllTerminal : UnavailableTerminal { } }
