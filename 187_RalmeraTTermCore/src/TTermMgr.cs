/*
 * Declares the P/Invoke bindings to the native ttermdotnet.dll terminal library and wraps a few of
 * them in a Component that owns a process-wide session list. The first TTermMgr built outside
 * design mode stores two callback delegates in static fields and passes them to ttermInitialise.
 * Native code later calls EvtHandler, which turns the CFunc pointer it receives back into a
 * delegate and invokes it. That lands in the instance EventHandler, which routes the event to the
 * TTSession stored at that index in the static m_sessions list. The externs after the session
 * divider all take the native session IntPtr first and return TTResult, a plain value or nothing,
 * with text usually coming back through BSTR out parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Ralmera.TTermCore
{
    /// <summary>
    /// Session manager class - manages creation of TTSession native sessions.
    /// </summary>
    public class TTermMgr : System.ComponentModel.Component
    {
        /// <summary>
        /// Static so the delegates handed to native code stay referenced for the life of the
        /// process; if the garbage collector reclaimed one, native code would be calling through a
        /// dead thunk. It stays null until a constructor first initialises, and the constructors
        /// also use it as the once-only guard.
        /// </summary>
        static TTermMgr.EventHandlerDelegateCB evtHandlerCallback = null;
        /// <summary>
        /// Bound to the EventHandler of the first TTermMgr that initialised the DLL. Because
        /// EventHandler only reads the static session list, it does not matter which instance it is
        /// bound to, and later instances never replace it.
        /// </summary>
        static TTermMgr.EventHandlerDelegate CFuncCallback = null;
        /// <summary>
        /// Created by InitializeComponent and disposed in Dispose; nothing else in this class adds
        /// to it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Event handler delegates</summary>
        internal delegate void EventHandlerDelegateCB(IntPtr CFunc, int session,
            int evtId, [MarshalAs(UnmanagedType.BStr)] string func, 
            [MarshalAs(UnmanagedType.BStr)] string data);
        /// <summary>
        /// Target type that EvtHandler rebuilds from the raw pointer native code passes in, so its
        /// parameters and BSTR marshaling must stay in step with the CB delegate above, minus the
        /// leading pointer.
        /// </summary>
        internal delegate void EventHandlerDelegate(int session, 
            int evtId, [MarshalAs(UnmanagedType.BStr)] string func,[MarshalAs(UnmanagedType.BStr)] string data);

        /// <summary>Initialises the DLL + Registers static C# event dispatcher callback</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ttermInitialise(EventHandlerDelegateCB evtHandler, EventHandlerDelegate CFunc,
            [MarshalAs(UnmanagedType.BStr)] String srcGlobalPath,
            [MarshalAs(UnmanagedType.BStr)] String srcUserPath);

        /// <summary>Registers static C# event dispatcher callback</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void registerEventHandler(EventHandlerDelegateCB evtHandler, EventHandlerDelegate CFunc);

        /// <summary>Create a native C++ session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr createNativeSession(int internalId);

        /// <summary>Destroy a native C++ session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void destroyNativeSession(long sessiodId);

        /// <summary>Get manager error string</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        internal static extern string mngrGetErrorString(int errNo);

        /// <summary>
        /// The SAFEARRAY return attribute makes the marshaler convert a native SAFEARRAY into a
        /// managed string array and release the native copy.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.SafeArray)]
        internal static extern string[] mngrGetProfileList();

        /// <summary>
        /// Same SAFEARRAY return marshaling as the profile list; the emulation name goes down as a
        /// BSTR, and GetKeymapList below exposes this without an instance.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.SafeArray)]
        internal static extern string[] mngrGetKeymapList([MarshalAs(UnmanagedType.BStr)] string emulation);

        /// <summary>
        /// Get program version
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        internal static extern string mngrGetVersion();

        /// <summary>
        /// Get product name
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        internal static extern string mngrGetProductName();

        /// <summary>
        /// Check license
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool mngrCheckLicense(out int certError, out int licenseError, [MarshalAs(UnmanagedType.BStr)] out string jsonData);

        /// <summary>
        /// Determine if program is in functional condition
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool mngrIsOk([MarshalAs(UnmanagedType.BStr)] out string status);

/*-------- Session ------------------------------------------------------------------------*/

        /// <summary>Message Loop Replacement</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void doEvents(IntPtr sessionId);

        /// <summary>Profile load - via Resource ID</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult loadProfile(IntPtr sessionId, uint profileId);

        /// <summary>Profile load - via filename</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult loadProfileByName(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string profileName);

        /// <summary>Profile load - get current profile name as virtual filename</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        internal static extern string getProfileId(IntPtr sessionId);

        /// <summary>Start a session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult sessionStart(IntPtr sessionId); 

        /// <summary>Shutdown Session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult sessionShutdown(IntPtr sessionId);

                                                // ===== Communications operations ========
        /// <summary>Initiate (time-to-wait = 5 seconds)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult commConnect(IntPtr sessionId);

        /// <summary>Disconnect communication line</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult commDisconnect(IntPtr sessionId);

        /// <summary>Send Break</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult commBreak(IntPtr sessionId);

        /// <summary>Unlock Flow Control</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult commUnlockFlow(IntPtr sessionId);

                                                // ===== Display operations ========
        /// <summary>Retrieve text, colours and attributes for given row</summary>
        /// Retrieves a copy of a line ignoring any scrollback applied to mapped range. Returns
        /// "null" if the line is not available.
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult getLineData(IntPtr sessionId, int row, [MarshalAs(UnmanagedType.BStr)] out string jsonLineData);

        /// <summary>
        /// Only the TTResult is returned directly; the image information arrives as a BSTR in the
        /// out string, which the marshaler converts and frees after the call.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispGetImageInfo(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string jsonScreenImageInfo);

                                                // ===== Keyboard operations ======
        /// <summary>Push key-press into emulation - KeyboardEvent.key & KeyboardEvent.code values</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult keyPress(IntPtr sessionId, int keyCode, int ch, int action);

        /// <summary>Insert&process a set of keys (Dynamic Macro Keys)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult insertKeyMacro(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string text, int /*UINT*/ options);

        /// <summary>DNA Function Keys</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult inputEmKey(IntPtr sessionId, int /*emKeys*/ emkey);

                                                // ===== Screen attributes ======
        /// <summary>Retrieve current screen backhround colour (for window background)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int /*TCOLOR*/ getBackgroundColour(IntPtr sessionId);

        /// <summary>Retrieve the 16-colour ANSI palette being used by the emulation</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void getPalette(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string jsonObject);

                                                // ===== Events ======
        /// <summary>Enable specific event</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void enableEvent(IntPtr sessionId, int /*EVT_ID*/ eventId, bool enable);

        /// <summary>Determine whether a specific event is enabled</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool isEventEnabled(IntPtr sessionId, int /*EVT_ID*/ eventId);

                                                // ===== Screen buffer ======
        /// <summary>Retrieves the number of lines currently in the scrollback history buffer</summary>
        /// This is the scrollback copy of the display (accessible via VS toolbar or Alt+Ctrl+Up/Dn keys.
        /// These lines are not real-time lines (ie, not available via the $reg[] variable). This condition
        /// can be determined be checking the row &lt; 0.
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int getHistoryLines(IntPtr sessionId);

        /// <summary>Request loading of the next batch of history lines into the screen copy buffer</summary>
        /// To fully populate the history lines (from terminal to bottom of scrollback area):
        ///    let count = ttLines; let etr = 0;
        ///    while(count &gt; 0 &amp;&amp; etr &gt;= 0) { ttLines = count; self.frame.buffer.dispLoadHistoryLines( -1, count); count = ttLines; etr++; }
        ///    ttLines = count;
        /// Note: The terminal width must be reduced to 1 (TTERM.COL.NUM) here to ensure only ONE notification event per line
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void loadHistoryLines(IntPtr sessionId, int fromRow, int toRow);

                                                // ===== Cursor position / visibility ======
        /// <summary>Combined function to get visibility, position and rendering of cursor</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void getCursorAttributes(IntPtr sessionId,
                [MarshalAs(UnmanagedType.BStr)] out string /*JSobject*/ jsonObject);

                                                // ===== Screen operations ====== //
        /// <summary>Screen clear. Zones: 1=display; 2=printer; 4=comms; 8=prefetch</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispClear(IntPtr sessionId, int zones);

        /// <summary>Retrieve current cursor position</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void dispGetCursorPos(IntPtr sessionId,
                                                     [MarshalAs(UnmanagedType.BStr)] out string /*JSobject*/ jsonObject);

        /// <summary>Set cursor position</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispSetCursorPos(IntPtr sessionId, int row, int col);

                                                // ===== External Modules ====== //
        /// <summary>Retrieve the currently active comms module</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult getCurrentHost(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string moduleId);
        /// <summary>
        /// The module getters here and on the next two declarations share one shape: a TTResult
        /// return and a BSTR module id written to the out parameter.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult getEmModule(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string moduleId);
        /// <summary>
        /// Same out-parameter shape as getEmModule, for the comms module.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult getCommsModule(IntPtr sessionId,  [MarshalAs(UnmanagedType.BStr)] out string moduleId);
        /// <summary>
        /// Same out-parameter shape as getEmModule, for the file-transfer module.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult getFtModule(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string moduleId);
        /// <summary>
        /// The setters mirror the getters above, passing the module id in as a BSTR instead of
        /// receiving it.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult setEmModule(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string moduleId);
        /// <summary>
        /// Setter counterpart of getCommsModule, same BSTR-in shape as setEmModule.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult setCommsModule(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string moduleId);
        /// <summary>
        /// Setter counterpart of getFtModule, same BSTR-in shape as setEmModule.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult setFtModule(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string moduleId);

                                                // ===== Selections ======
        /// <summary>Get current selection</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void dispGetSelect(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] out string /*JSObject*/ jsonObject);

        /// <summary>Select a region - region coordinates</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void dispSelectRegion(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string region);

        /// <summary>Select a region - zones bitmap</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void dispSelect(IntPtr sessionId, int zones);

        /// <summary>Remove current selection</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void dispRemoveSelect(IntPtr sessionId);


                                                // ===== Responses ======
        /// <summary>Reply to event notification query</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void replyToQueryUser(IntPtr sessionId, /* IntPtr */ UInt64 eventInstanceId, UserMessageResponseValues response);

        /// <summary>Respond to login prompt</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void replyToPromptLogin(IntPtr sessionId, /* IntPtr */ UInt64 eventInstanceId, bool ok,
                                                       [MarshalAs(UnmanagedType.BStr)] string host,
                                                       [MarshalAs(UnmanagedType.BStr)] string username,
                                                       [MarshalAs(UnmanagedType.BStr)] string password,
                                                       int port, 
                                                       [MarshalAs(UnmanagedType.BStr)] string luname);

        /// <summary>Respond to prompt-login-param</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void replyToPromptLoginParam(IntPtr sessionId, 
                                                            /* IntPtr */ UInt64 eventInstanceId, bool ok, 
                                                            [MarshalAs(UnmanagedType.BStr)] string value);

                                                // ===== Text retrieval ======
        /// <summary>Read text from screen (dispGetChars)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispReadText(IntPtr sessionId, int rowStart, int colStart, int length,
                                                     [MarshalAs(UnmanagedType.BStr)] out string /*JSObject*/ jsonObject);

        /// <summary>Read attributes from screen (dispGetAttrs)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispReadAttrs(IntPtr sessionId, int rowStart, int colStart, int length,
                                                      [MarshalAs(UnmanagedType.BStr)] out string /*JSObject*/ jsonObject);

        /// <summary>Read colours from screen (dispGetColours)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispReadColours(IntPtr sessionId, int rowStart, int colStart, int length,
                                                        [MarshalAs(UnmanagedType.BStr)] out string /*JSObject*/ jsonObject);


        /// <summary>Read line attributes from screen  (dispGetLineAttrs)</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult readLineAttrs(IntPtr sessionId, int rowStart, int rowEnd,
                                                      [MarshalAs(UnmanagedType.BStr)] out string /*JSObject*/ jsonObject);

                                                // ===== Capture operations ======
        /// <summary>Start a data capture session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult captureStart(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string filename, int /*UINT*/ options);

        /// <summary>Stop a data capture session</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult captureStop(IntPtr sessionId);

                                                // ===== Field operations ======
        /// <summary>Get keyboard state information</summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emGetKeyboardState(IntPtr sessionId, out KeyboardState kbdState);

                                                // ===== Set/Get state information (scans.properties) =========
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propSetValueS(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string value);

        /// <summary>
        /// A bool parameter with no MarshalAs attribute is marshaled as a 4-byte Win32 BOOL, so the
        /// native parameter must be that width.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propSetValueB(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, bool value);

        /// <summary>
        /// Integer variant of the property setters; the name still travels as a BSTR.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propSetValueI(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, int value);

        /// <summary>
        /// String getter; the value comes back as a BSTR out parameter, converted to a managed
        /// string and freed by the marshaler.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propGetValueS(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] out string value);

        /// <summary>
        /// UnmanagedType.Bool states the 4-byte BOOL width explicitly for this out value, matching
        /// what propSetValueB sends.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propGetValueB(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.Bool)] out bool defaultValue);

        /// <summary>
        /// I4 fixes the out value at 32 bits, the same width propSetValueI sends.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult propGetValueI(IntPtr sessionId, [MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.I4)] out int defaultValue);

                                                // ===== Clipboard operations ======
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emGetField(IntPtr sessionId, int scanId,
                [MarshalAs(UnmanagedType.BStr)] out string /*JSobject*/ jsonObject);

        /// <summary>
        /// Locates the field by screen row and column rather than by the scan id that emGetField
        /// takes; the result is a BSTR out string.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emGetFieldAt(IntPtr sessionId, int row, int col,
                [MarshalAs(UnmanagedType.BStr)] out string /*JSobject*/ jsonObject);

        /// <summary>
        /// Reads by row and column with no length argument, so the extent read is left to the
        /// native side.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emReadFieldText(IntPtr sessionId, int row, int col,
                [MarshalAs(UnmanagedType.BStr)] out string text);

        /// <summary>
        /// Write counterpart of emReadFieldText, taking the same row and column plus the text as a
        /// BSTR.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emWriteFieldText(IntPtr sessionId, int row, int col,
                [MarshalAs(UnmanagedType.BStr)] string text);

        /// <summary>
        /// Unlike emReadFieldText, the caller gives an explicit length starting at row and column.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emReadText(IntPtr sessionId, int row, int col, int length,
                [MarshalAs(UnmanagedType.BStr)] out string text);

        /// <summary>
        /// Write counterpart of emReadText; it takes no length, only the text passed in.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult emWriteText(IntPtr sessionId, int row, int col,
                [MarshalAs(UnmanagedType.BStr)] string text);

                                                // ===== Select and copy to WinClipboard
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispGetSelectedText(IntPtr sessionId,
                [MarshalAs(UnmanagedType.BStr)] string format,
                [MarshalAs(UnmanagedType.BStr)] out string text);

        /// <summary>
        /// Same parameter shape as dispGetSelectedText: a format string goes in and the text comes
        /// back as a BSTR out string.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult dispCutSelectedText(IntPtr sessionId,
                [MarshalAs(UnmanagedType.BStr)] string format,
                [MarshalAs(UnmanagedType.BStr)] out string text);

        /// <summary>
        /// Takes the text to paste as a BSTR input; pasteNext below takes nothing but the session
        /// handle.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult paste(IntPtr sessionId,
                [MarshalAs(UnmanagedType.BStr)] string text);

        /// <summary>
        /// Only the session handle is passed, so any pending paste data must already be held on the
        /// native side.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult pasteNext(IntPtr sessionId);

                                                // ===== Update/pause states ======
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void setPauseStates(IntPtr sessionId, int pauseStates);

        /// <summary>
        /// Takes the same int pauseStates value shape as setPauseStates.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void clearPauseStates(IntPtr sessionId, int pauseStates);

        /// <summary>
        /// Same int argument shape as setPauseStates and clearPauseStates.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void togglePauseStates(IntPtr sessionId, int pauseStates);

        /// <summary>
        /// Returns the pause states as a plain int with no TTResult, so no error code comes back
        /// from this call.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int getPauseStates(IntPtr sessionId);

                                                // ===== Watch Strings ======
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult addWatchString(IntPtr sessionId,
           [MarshalAs(UnmanagedType.BStr)] string text, UInt32 options, UInt32 timeout,
           [MarshalAs(UnmanagedType.BStr)] out string id);

        /// <summary>
        /// Takes a string id, the same type that addWatchString returns through its out parameter.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult cancelWatchString(IntPtr sessionId,
            [MarshalAs(UnmanagedType.BStr)] string id);

        /// <summary>
        /// Needs no id; only the session handle and a TTResult return.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult clearAllWatchStrings(IntPtr sessionId);

        /// <summary>
        /// Plain bool return, marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool watchStringsActive(IntPtr sessionId);

        /// <summary>
        /// The screen-watch variant adds a rectangle from fromRow/fromCol to toRow/toCol, and
        /// passes WatchScreenFlags as its underlying integer value.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult addWatchScreenString(IntPtr sessionId,
           [MarshalAs(UnmanagedType.BStr)] string text, int fromRow, int fromCol, int toRow, int toCol, WatchScreenFlags options,
           [MarshalAs(UnmanagedType.BStr)] out string id);

        /// <summary>
        /// Takes the string id type produced by addWatchScreenString.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult cancelWatchScreenString(IntPtr sessionId,
            [MarshalAs(UnmanagedType.BStr)] string id);

        /// <summary>
        /// Screen-watch counterpart of clearAllWatchStrings, with the same handle-only signature.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult clearAllWatchScreenStrings(IntPtr sessionId);

        /// <summary>
        /// Takes an emulation name and a keymap name as BSTRs; GetKeymapList takes an emulation
        /// name in the same form.
        /// </summary>
        [DllImport("ttermdotnet.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern TTResult selectKeymap(IntPtr sessionId,
              [MarshalAs(UnmanagedType.BStr)] string emulation,
              [MarshalAs(UnmanagedType.BStr)] string keymapName);
        /// <summary>Constructor</summary>
        public TTermMgr()
        {
            // Runs before the native setup so the components container exists even when
            // initialisation is skipped or throws.
            InitializeComponent();
            // Any exception from the native call, such as the DLL failing to load, is swallowed,
            // so construction always completes.
            try
            {
                // DesignMode comes from Component and reads the site, so in design mode no native
                // code is touched.
                if (!this.DesignMode)
                {
                    // Only the first constructor call in the process gets past this check; later
                    // managers reuse the delegates and the initialised DLL.
                    if (evtHandlerCallback == null)
                    {
                        // The static method is passed to native code as the outer callback; it
                        // receives the CFunc pointer and calls through it.
                        evtHandlerCallback = new TTermMgr.EventHandlerDelegateCB(TTermMgr.EvtHandler);
                        // The field is set before ttermInitialise runs, so if that call throws,
                        // later constructors still see a non-null guard and do not call it again.
                        CFuncCallback = new TTermMgr.EventHandlerDelegate(this.EventHandler);
                        // Empty strings are passed for both configuration paths here; the overload
                        // below forwards caller-supplied paths instead.
                        ttermInitialise(evtHandlerCallback, CFuncCallback, "", "");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor above, so this overload
        /// only runs when at least one path is given. Its paths take effect only if this is the
        /// first manager to initialise.
        /// </summary>
        public TTermMgr(string globalConfigDir = "", string userConfigDir = "")
        {
            // As in the parameterless constructor, the container is created before the native
            // setup.
            InitializeComponent();

            // Initialise the DLL and setup callback
            try
            {
                // Same design-mode check as the parameterless constructor.
                if (!this.DesignMode)
                {
                    // Same process-wide once-only guard; a second manager created with different
                    // paths does not reinitialise the DLL.
                    if (evtHandlerCallback == null)
                    {
                        // Same static outer callback as in the parameterless constructor.
                        evtHandlerCallback = new TTermMgr.EventHandlerDelegateCB(TTermMgr.EvtHandler);
                        // Bound to this instance only when this constructor wins the first
                        // initialisation.
                        CFuncCallback = new TTermMgr.EventHandlerDelegate(this.EventHandler);
                        // The configuration directories go down as BSTRs, in the order global
                        // path, then user path.
                        ttermInitialise(evtHandlerCallback, CFuncCallback, globalConfigDir, userConfigDir);
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Native entry point for every event. The BSTR arguments are converted to managed strings
        /// before the body runs, and the raw pointer is then used to reach the per-session
        /// dispatcher.
        /// </summary>
        internal static void EvtHandler(IntPtr CFunc, int session, int evtId, 
                    [MarshalAs(UnmanagedType.BStr)] string func, 
                    [MarshalAs(UnmanagedType.BStr)] string data)
        {
            // Converts whatever pointer native code supplies into a callable EventHandlerDelegate;
            // the call on the next line depends on that pointer matching the delegate's signature.
            TTermMgr.EventHandlerDelegate evtHndFunc =
                     (TTermMgr.EventHandlerDelegate)Marshal.GetDelegateForFunctionPointer(CFunc, 
                                typeof(TTermMgr.EventHandlerDelegate));
            // Forwards the session number, event id and both strings without changes.
            evtHndFunc(session, evtId, func, data);
        }

        /// <summary>
        /// The session number doubles as an index into m_sessions, so it is only valid if the
        /// TTSession was stored at that position.
        /// </summary>
        private void EventHandler(int session, int evtId, string func, string data)
        {
            // A session number outside the list throws ArgumentOutOfRangeException here, inside a
            // callback that native code invoked.
            m_sessions[session].eventDispatcher(evtId, func, data);
        }

        /// <summary>
        /// Check license information for this module
        /// </summary>
        public bool CheckLicense(out LicenseCertificateErrorType certError, 
                                 out LicenseErrorType licensError,
                                 out string status)
        {
            // The native call reports its two error codes as plain ints, which are cast to the
            // enum types below.
            int ce, le;
            // The bool return is marshaled as a 4-byte BOOL; status receives a BSTR string from
            // native code.
            bool b = mngrCheckLicense(out ce, out le, out status);
            // An enum cast does not validate, so an int with no matching
            // LicenseCertificateErrorType member is passed through unchanged.
            certError = (LicenseCertificateErrorType)ce;
            // Same unchecked cast, here to LicenseErrorType.
            licensError = (LicenseErrorType)le;
            // The returned bool is independent of the two codes; callers get all three and
            // interpret them together.
            return b;
        }

        /// <summary>
        /// Test if the DLL is in a functional state (ie., a valid licence was found)
        /// </summary>
        public bool IsOk(out string status)
        {
            // Straight pass-through; status is filled by native code whatever the result.
            return mngrIsOk(out status);
        }

        /// <summary>
        /// Create a new session
        /// </summary>
        public TTSession CreateSession()
        {
            // Constructing TTSession is the only work done before the session is stored.
            TTSession sess = new TTSession();
            // The list is static, so every TTermMgr instance shares this session and its index.
            m_sessions.Add(sess);
            // The caller is not given the index; it equals the list count minus one right after
            // the Add.
            return sess;
        }

        /// <summary>
        /// Returns the position the session is about to occupy, so event numbers can be mapped back
        /// to it.
        /// </summary>
        internal int registerSession(TTSession sess)
        {
            // Reading Count before the Add gives the new element's index: with sessions at 0 and
            // 1, Count is 2, the session is stored at 2 and 2 is returned.
            int id = m_sessions.Count;
            // Only this class touches the private list and it never removes items, so an index
            // handed out here stays valid.
            m_sessions.Add(sess);
            // The caller is expected to use this value as the session number that EventHandler
            // indexes with.
            return id;
        }

        /// <summary>
        /// Instance method over a static native call; it reads no instance state.
        /// </summary>
        public string[] getProfileList()
        {
            return TTermMgr.mngrGetProfileList();
        }

        /// <summary>
        /// Static, so a keymap list can be read without creating a manager.
        /// </summary>
        public static string [] GetKeymapList(string emulation)
        {
            return TTermMgr.mngrGetKeymapList(emulation);
        }

        /// <summary>
        /// Standard Component dispose pattern: managed resources are released only when disposing
        /// is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The check covers the case where the container was never created.
            if (disposing && (components != null))
            {
                // Disposes the container only; the static callbacks and the session list are left
                // untouched.
                components.Dispose();
            }
            // Base disposal still runs in both the disposing and finalizer paths.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose later releases; both constructors call it first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Static and set up before any constructor runs, so EventHandler and the session methods
        /// can use it as soon as the first manager exists.
        /// </summary>
        private static List<TTSession> m_sessions = new List<TTSession>();
    }
}
