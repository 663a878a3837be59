// Stand-in for the terminal library's call data (connection, options, fields, screens).
using UiPath.Terminal.Enums;

namespace UiPath.Terminal.Data
{
    public class ConnectionData
    {
        public TerminalProviderType ProviderType { get; set; }
        /// <summary>Session profile that the provider loads before it connects.</summary>
        public string Profile { get; set; }
    }

    public class CommandOptions
    {
        /// <summary>Milliseconds a waiting call may take.</summary>
        public int Timeout { get; set; } = 30000;
    }

    /// <summary>A screen position (1-based), with the length of the text there where it matters.</summary>
    public class TerminalField
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public int Length { get; set; }
    }

    public class CursorPosition
    {
        public int Row { get; set; }
        public int Column { get; set; }
    }

    public class ScreenData
    {
        public TerminalResultCode Error { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }
        public string Text { get; set; }
    }

    public class TextWithResultCode
    {
        public string Text { get; set; }
        public TerminalResultCode ResultCode { get; set; }
    }
}

namespace UiPath.Terminal.Enums
{
    public enum TerminalResultCode
    {
        Success,
        InvalidParameter,
        InvalidProviderInstance,
        ConnectionAlreadyEstablished,
        ConnectionNotEstablished,
        ProviderNotAvailable,
        Timeout,
        Failure
    }

    public enum TerminalProviderType { Attachmate, AttachmateExtra, ReflectionUnix, ReflectionIBM, BlueZone, IBM, Generic, UiPath, UiPathTT }

    public enum ConnectionStatus { Starting, Connected, Disconnected, Error }

    public enum ControlKey { Enter, Tab, Clear, Home }
}
