/*
 * Event argument classes that carry data from session events to handlers. Each is an EventArgs
 * subclass with public fields and no behaviour. ITTSession's events use many of them through
 * EventHandler of T. Prompt and query classes carry an eventInstanceId that the handler returns
 * through the matching Reply method. Several fields hold codes as plain int, so nothing limits
 * their range.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Ralmera.TTermCore
{
    public class NewSessionEventArgs : EventArgs
    {
        public int newSessionType;
    }
    public class ImageChangedEventArgs : EventArgs
    {
        public int emregion;
        public int row;
        public int col;
        public int length;
    }
    public class ImageSizeChangedEventArgs : EventArgs
    {
        public int height;
        public int width;
    }
    public class ImageUpdateEventArgs : EventArgs
    {
        public int top;
        public int left;
        public int bottom;
        public int right;
    }

    /// <summary>
    /// Carries no data, so a handler learns only that an update happened and must query the session
    /// for the content.
    /// </summary>
    public class HostScreenUpdateEventArgs : EventArgs
    {
    }

    public class CursorMovedEventArgs : EventArgs
    {
        public int row;
        public int col;
    }
    public class HistoryChangedEventArgs : EventArgs
    {
        public bool enabled;
        public int lineCount;
    }

    /// <summary>
    /// state takes the CommConnectState codes 0 to 3.
    /// </summary>
    public class ConnectStateEventArgs : EventArgs
    {
        public CommConnectState state;
        public bool manualAction;
    }

    public class UserMessageEventArgs : EventArgs
    {
        public int level;
        public string message;
        public string title;
        public UserMessageFlagValues flags;
    }
    /// <summary>
    /// eventInstanceId is the ulong that ReplyToQueryUser takes back to answer this query.
    /// </summary>
    public class QueryUserEventArgs : EventArgs
    {
        public ulong eventInstanceId;
        public string message;
        public string title;
        public UserMessageFlagValues flags;
    }

    public class ErrorEventArgs : EventArgs
    {
        public string errorMessage;
        public int errorNumber;
        public string extraInformation;
    }

    /// <summary>
    /// selectionType is a plain int here, whereas the Selection data class uses the
    /// ScreenRegionType enum.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public bool active;
        public int startRow;
        public int startCol;
        public int endRow;
        public int endCol;
        public int selectionType;
    }

    public class MacroEventArgs : EventArgs
    {
        public bool state;
    }


    public class PauseEventArgs : EventArgs
    {
        public UInt64 states;
    }
    public class CursorAttributesChangedEventArgs : EventArgs
    {
        public bool visible;
        public bool blinking;
        public int style;
    }

    /// <summary>
    /// modes is a PromptLoginFields flag set. The reply goes through ReplyToPromptLogin with this
    /// eventInstanceId, and that method's host, username, password, port and luname parameters
    /// match these fields.
    /// </summary>
    public class PromptLoginEventArgs : EventArgs
    {
        public UInt64 eventInstanceId;
        public PromptLoginFields modes;
        public string host;
        public string username;
        public string password;
        public int port;
        public string luname;
    }
    /// <summary>
    /// Answered through ReplyToPromptLoginParam with the same eventInstanceId and a single string
    /// value.
    /// </summary>
    public class PromptLoginParamEventArgs : EventArgs
    {
        public UInt64 eventInstanceId;
        public string prompt;
        public string value;
        public bool isPassword;
    }

    public class ScrollActionEventArgs : EventArgs
    {
        public int direction;
        public int scrollType;
    }
    public class AppMessageEventArgs : EventArgs
    {
        public int messageId;
        public int intParam;
        public string stringParam;
    }
    /// <summary>
    /// FieldEnter, FieldExit and FieldModify args declare identical fields with no shared base
    /// class, so a change to one layout must be repeated in the other two. Their fld fields mirror
    /// EmFieldInfo, with the cursor position added.
    /// </summary>
    public class FieldEnterEventArgs : EventArgs
    {
        public int cursorRow;
        public int cursorCol;
        public int fldRow;
        public int fldCol;
        public uint fldAttr;
        public uint visualAttr;
        public int length;
    }
    public class FieldExitEventArgs : EventArgs
    {
        public int cursorRow;
        public int cursorCol;
        public int fldRow;
        public int fldCol;
        public uint fldAttr;
        public uint visualAttr;
        public int length;
    }
    public class FieldModifyEventArgs : EventArgs
    {
        public int cursorRow;
        public int cursorCol;
        public int fldRow;
        public int fldCol;
        public uint fldAttr;
        public uint visualAttr;
        public int length;
    }
    /// <summary>
    /// Both states are plain ints with no enum type, so no range is checked.
    /// </summary>
    public class KeyboardStateChangeEventArgs : EventArgs
    {
        public int newState;
        public int oldState;
    }
    public class EmChangedEventArgs : EventArgs
    {
        public string moduleId;
    }
    public class CommChangedEventArgs : EventArgs
    {
        public string moduleId;
    }
    public class FtChangedEventArgs : EventArgs
    {
        public string moduleId;
    }
    /// <summary>
    /// state takes a SessionRunState, numbered 0 (srsPreStart) through 5 (srsShutDown) in
    /// declaration order.
    /// </summary>
    public class SessionStateEventArgs : EventArgs
    {
        public SessionRunState state;
    }
    public class ScriptRunEventArgs : EventArgs
    {
        public string scriptText;
        public int origin;
    }
    public class AuxportOpenEventArgs : EventArgs
    {
        public string dataFormat;
    }
    public class AuxportCloseEventArgs : EventArgs
    {
        public AuxportCloseEventArgs()
        {
        }
    }
    public class AuxportDataEventArgs : EventArgs
    {
        public string data;
    }
    public class PrintOpenEventArgs : EventArgs
    {
        public string dataFormat;
    }
    public class PrintCloseEventArgs : EventArgs
    {
    }
    public class PrintDataEventArgs : EventArgs
    {
        public string data;
    }
    /// <summary>
    /// Every part of the update, including cursor position and screen size, arrives as a string, so
    /// handlers must parse it themselves.
    /// </summary>
    public class ScreenUpdateEventArgs : EventArgs
    {
        public string text;
        public string attributes;
        public string colours;
        public string lineAttrs;
        public string cursorPos;
        public string screenSize;
        public string history;
    }
    public class ScreenUpdate2EventArgs : EventArgs
    {
    }
    public class HotspotUpdateEventArgs : EventArgs
    {
        public int action;
        public uint instanceId;
        public int top;
        public int left;
        public int bottom;
        public int right;
        public string displayText;
    }

    public class FileAvailableEventArgs : EventArgs
    {
        public string type;
        public string description;
        public string url;
    }

    public class ProfileLoadedEventArgs : EventArgs
    {
        public string profile;
    }

    public class AttrMapLoadedEventArgs : EventArgs
    {
        public string profile;
    }

    public class ScrollIntoViewEventArgs : EventArgs
    {
        public int top;
        public int left;
        public int bottom;
        public int right;
    }
    public class PrintingEventArgs : EventArgs
    {
        public bool printing;
    }
    public class CaptureEventArgs : EventArgs
    {
        public bool capturing;
    }
    /// <summary>
    /// id is a string, the same form of id that AddWatchString returns and CancelWatchString takes.
    /// </summary>
    public class WatchStringEventArgs : EventArgs
    {
        public string id;
        public int state;
        public string str;
    }
    /// <summary>
    /// Carries both watchText and matchedText together with row and col.
    /// </summary>
    public class WatchScreenStringEventArgs : EventArgs
    {
        public string id;
        public int row;
        public int col;
        public string watchText;
        public string matchedText;
    }
    public class HostQuietEventArgs : EventArgs
    {
        public int state;
    }
    /// <summary>
    /// eventInstanceId here is an int, unlike the UInt64 ids in the prompt classes, and it starts
    /// at 0.
    /// </summary>
    public class BeforeConnectEventArgs : EventArgs
    {
        public int eventInstanceId = 0;
    }
}
