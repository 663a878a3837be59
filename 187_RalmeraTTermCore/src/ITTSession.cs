/*
 * Declares the contract a terminal session exposes to its host: connection settings, comms
 * control, screen image reads, emulator field access, keyboard and macro input, string watches,
 * named properties, profiles and the events it raises. Most calls return a TTResult and deliver
 * data through out parameters. Prompt and query events carry an eventInstanceId that the matching
 * Reply method takes back. The watch Add methods hand out string ids that the cancel methods
 * accept.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ralmera.TTermCore
{
    /// <summary>
    /// Two values, 0 and 1, are read and set through the KbdMacroMode property.
    /// </summary>
    public enum KbdMacroModes
    {
        KBDMACRO_ASYNC,
        KBDMACRO_SYNC
    }
    public interface ITTSession
    {
        string Host { get; set; }
        string Port { get; set; }
        KbdMacroModes KbdMacroMode { get; set; }

        // Methods
        // Watch functions

        TTResult AddWatchScreenString(string text, ScreenPosition from, ScreenPosition to, WatchScreenFlags options, out string id);
        /// <summary>
        /// The id returned here is the form of value CancelWatchString accepts. options and timeout
        /// are plain unsigned ints, with no enum limiting their range.
        /// </summary>
        TTResult AddWatchString(string text, uint options, uint timeout, out string id);
        TTResult CancelWatchScreenString(string id);
        TTResult CancelWatchString(string id);
        TTResult CaptureStart(String filename);
        TTResult CaptureStop();
        TTResult ClearAllWatchScreenStrings();
        TTResult ClearAllWatchStrings();
        // Comms methods
        TTResult CommBreak();
        TTResult CommConnect();
        TTResult CommDisconnect();
        TTResult CommUnlock();
        // Screen (Terminal emulator Image) methods
        TTResult DispClear(ScreenSelectionZones zones);
        void DispGetCursorPos(out ScreenPosition posn);
        TTResult DispGetImageInfo(out ScreenImageInfo screenImageInfo);
        /// <summary>
        /// Attribute has a uint base, so each returned value can be cast to Attribute and tested
        /// bit by bit.
        /// </summary>
        TTResult DispReadAttrs(int rowStart, int colStart, int length, out uint[] attr);
        TTResult DispReadColors(int rowStart, int colStart, int length, out Color[] fg, out Color[] bg);
        TTResult DispReadText(int rowStart, int colStart, int length, out char[] chars);
        TTResult DispSetCursorPos(int row, int col);
        // miscellaneous methods
        TTResult Cut();
        TTResult Copy();
        TTResult Paste();
        TTResult PasteNext();
        void DoEvents();
        // Emulation Methods
        TTResult EmGetField(FieldGetMode scanMode, out EmFieldInfo fieldInfo);
        TTResult EmGetFieldAt(int row, int col, out EmFieldInfo fieldInfo);
        TTResult EmGetKeyboardState(out KeyboardState kbdState);
        TTResult EmReadFieldText(int row, int col, out string text);
        TTResult EmReadText(int row, int col, int length, out string text);
        TTResult EmWriteFieldText(int row, int col, string text);
        TTResult EmWriteText(int row, int col, string text);
        void EnableEvent(int eventId, bool enable);
        int GetBackgroundColor();
        TTResult GetCommsModule(out string moduleId);
        CommConnectState GetConnectState();
        TTResult GetCurrentHost(out string host);
        void GetCursorAttributes(out CursorAttributes ca);
        TTResult GetEmModule(out string moduleId);
        int GetHistoryLines();
        /// <summary>
        /// LineData holds the chars, attr, fg and bg arrays together, the same four kinds of data
        /// that DispReadText, DispReadAttrs and DispReadColors return separately.
        /// </summary>
        TTResult GetLineData(int row, out LineData lineData);
        void GetPalette(out Palette palette);
        string GetProfileId();
        TTResult InputEmKey(int emkey);
        /// <summary>
        /// options is a flags value: mpoFullMacro is 7 and enables C escapes, emulator keys and
        /// functions, while mpoRaw is 0 and enables none.
        /// </summary>
        TTResult InsertKeyMacro(String text, MacroParserOptions options);
        bool IsEventEnabled(int eventId);
        TTResult KbdMacro(String text);
        TTResult KbdRaw(String text);
        // Virtual Keyboard interface
        TTResult KeyPress(int keyCode, int ch, int action);
        void LoadHistoryLines(int fromRow, int toRow);
        TTResult LoadProfile(uint profileId);
        TTResult LoadProfileByName(String profileName);
        /// <summary>
        /// These overloads differ only in the out type, so the compiler picks one from the declared
        /// type of the variable passed. The PropSetValue overloads are chosen by the value's type
        /// in the same way.
        /// </summary>
        TTResult PropGetValue(string name, out bool value);
        TTResult PropGetValue(string name, out int value);
        TTResult PropGetValue(string name, out string value);
        TTResult PropSetValue(string name, bool value);
        TTResult PropSetValue(string name, int value);
        TTResult PropSetValue(string name, string value);
        TTResult DispReadLineAttrs(int rowStart, int rowEnd, out uint[] lineAttrs);
        /// <summary>
        /// eventInstanceId is the UInt64 from a PromptLoginEventArgs, whose host, username,
        /// password, port and luname fields match this reply's parameters.
        /// </summary>
        void ReplyToPromptLogin(ulong eventInstanceId, bool ok, string host, string username, string password, int port, string luname);
        void ReplyToPromptLoginParam(ulong eventInstanceId, bool ok, String value);
        void ReplyToQueryUser(ulong eventInstanceId, UserMessageResponseValues response);
        TTResult SessionShutdown();
        TTResult SessionStart();
        TTResult SetCommsModule(string moduleId);
        TTResult SetEmModule(string moduleId);
        /// <summary>
        /// Takes an untyped params object array, so argument types are not checked at compile time;
        /// SetupStringWatch takes only strings.
        /// </summary>
        TTResult SetupScreenStringWatch(params object[] list);
        TTResult SetupStringWatch(uint timeout, params string[] strings);
        TTResult WaitForScreenString(uint timeout, out int found, out string id);
        TTResult WaitForString(out int found, out string str);
        TTResult WaitForKbdReady(uint timeout);
        Boolean WatchStringsActive();
        string[] GetKeymapList(string emulation);
        TTResult SelectKeymap(string emulation, string keymapName);

        //  Events
        event EventHandler<CaptureEventArgs> CaptureEvent;
        /// <summary>
        /// Each event uses the generic EventHandler with its own EventArgs class, so any data
        /// reaches the handler as fields of the second argument.
        /// </summary>
        event EventHandler<CommChangedEventArgs> CommChangedEvent;
        event EventHandler<ConnectStateEventArgs> ConnectStateEvent;
        event EventHandler<CursorMovedEventArgs> CursorMovedEvent;
        event EventHandler<EmChangedEventArgs> EmChangedEvent;
        event EventHandler<KeyboardStateChangeEventArgs> KeyboardStateChangeEvent;
        event EventHandler<FieldEnterEventArgs> FieldEnterEvent;
        event EventHandler<FieldExitEventArgs> FieldExitEvent;
        event EventHandler<FieldModifyEventArgs> FieldModifyEvent;
        event EventHandler<FileAvailableEventArgs> FileAvailableEvent;
        event EventHandler<HostQuietEventArgs> HostQuietEvent;
        event EventHandler<ImageChangedEventArgs> ImageChangedEvent;
        event EventHandler<ImageSizeChangedEventArgs> ImageSizeChangedEvent;
        event EventHandler<ImageUpdateEventArgs> ImageUpdateEvent;
        event EventHandler<MacroEventArgs> MacroEvent;

        event EventHandler<PrintCloseEventArgs> PrintCloseEvent;
        event EventHandler<PrintDataEventArgs> PrintDataEvent;
        event EventHandler<PrintingEventArgs> PrintingEvent;
        event EventHandler<PrintOpenEventArgs> PrintOpenEvent;
        event EventHandler<ProfileLoadedEventArgs> ProfileLoadedEvent;
        event EventHandler<PromptLoginEventArgs> PromptLoginEvent;
        event EventHandler<PromptLoginParamEventArgs> PromptLoginParamEvent;
        event EventHandler<QueryUserEventArgs> QueryUserEvent;
        event EventHandler<ScriptRunEventArgs> ScriptRunEvent;
        event EventHandler<SessionStateEventArgs> SessionStateEvent;
        event EventHandler<UserMessageEventArgs> UserMessageEvent;
        /// <summary>
        /// Both watch events carry a string id, the same form as the ids the Add watch methods hand
        /// out.
        /// </summary>
        event EventHandler<WatchScreenStringEventArgs> WatchScreenStringEvent;
        event EventHandler<WatchStringEventArgs> WatchStringEvent;
        event EventHandler<HostScreenUpdateEventArgs> HostScreenUpdateEvent;
    }

}
