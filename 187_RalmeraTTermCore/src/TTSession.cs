/*
 * Wraps one native terminal session in a Windows Forms component. Outside design mode, the
 * constructor registers the instance with a static TTermMgr and keeps the native handle it gets
 * back. Almost every public call forwards that handle to a static TTermMgr method, and replies
 * that come back as JSON text are deserialized into typed objects. Incoming notifications enter
 * through eventDispatcher, which updates cached state (connection, keyboard, screen size, macro
 * flag, cursor) and then raises the matching .NET event. A one-shot timer pumps doEvents between
 * SessionStart and SessionShutdown, while the blocking helpers pump doEvents themselves in a 10 ms
 * sleep loop until an event handler changes a flag.
 */
namespace Ralmera.TTermCore
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Timers;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Newtonsoft.Json;

    public class TTSession : Component, ITTSession
    {
        /// <summary>
        /// Static, so all sessions in the process share it. The first constructor that runs outside
        /// design mode creates it, and every later session reuses it only to get its internal id
        /// from registerSession.
        /// </summary>
        static private TTermMgr m_tterm;
        /// <summary>
        /// One-shot polling timer. It stays null in design mode, and also when construction fails
        /// before it is created, which is why Dispose checks it before shutting down.
        /// </summary>
        private System.Timers.Timer m_timer;
        /// <summary>
        /// Native session handle from createNativeSession. It is the first argument of nearly every
        /// TTermMgr call in this class.
        /// </summary>
        private IntPtr m_sessionId;
        /// <summary>
        /// Id handed out by registerSession. Here it is used only to create the native session.
        /// </summary>
        private int m_internalId;
        /// <summary>
        /// Cached connection state. CommConnect sets it to ccsConnecting on success, and each
        /// ConnectState event overwrites it. GetConnectState returns this cache without asking the
        /// native side.
        /// </summary>
        private CommConnectState m_commState;
        /// <summary>
        /// Refreshed by DispGetCursorPos on every ImageChanged event, before any subscriber is
        /// notified.
        /// </summary>
        ScreenPosition m_cursor;
        /// <summary>
        /// Null until an ImageSizeChanged event arrives or SetupScreenStringWatch reads the size
        /// through DispGetImageInfo. The WSF_TO_EOL, WSF_TO_EOS and WSF_INSCREEN ranges cannot be
        /// computed while it is null.
        /// </summary>
        ScreenSize m_screenSize;
        /// <summary>
        /// Last state reported by a KeyboardStateChange event. WaitForKbdReady polls this field
        /// rather than querying the native side.
        /// </summary>
        private KeyboardState m_keyboardState;
        /// <summary>
        /// Decides whether KbdMacro, KbdRaw and InsertKeyMacro return at once (KBDMACRO_ASYNC) or
        /// block until the macro finishes (any other value).
        /// </summary>
        private KbdMacroModes m_kbdMacroMode;
        /// <summary>
        /// True while a synchronous macro is pending. InsertKeyMacroSync sets it, and onMacro
        /// replaces it with the state carried by each Macro event; the sync wait loop ends once it
        /// reads false.
        /// </summary>
        private bool m_macroState = false;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Non-null from a successful SetupScreenStringWatch until WaitForScreenString finishes.
        /// While it is non-null, another screen-string setup returns TE_BUSY.
        /// </summary>
        WaitControl waitForScreenStringControl;
        /// <summary>
        /// State shared by a setup call, its event handler and the matching wait loop. The handler
        /// writes the match details and clears waiting, and clearing waiting is what ends the loop.
        /// </summary>
        class WaitControl
        {
            /// <summary>
            /// Used only by the screen-string wait. It holds the WatchScreenStringEnabled property
            /// value read during setup, so WaitForScreenString can put that value back afterwards.
            /// </summary>
            public bool waitForStringsEnabled;
            /// <summary>
            /// Starts true in the constructor. An event handler setting it to false is the exit
            /// condition for both wait loops.
            /// </summary>
            public bool waiting;
            public String idFound;
            public int row;
            public int col;
            public String stringFound;

            /// <summary>
            /// Screen-watch ids, in the order the watches were added. WaitForScreenString reports a
            /// match as an index into this list.
            /// </summary>
            public List<String> ids;
            /// <summary>
            /// Watched texts, in the order they were accepted. WaitForString reports the index of
            /// the first entry equal to the matched text.
            /// </summary>
            public List<String> strs;

            public WaitControl()
            {
                waitForStringsEnabled = false;
                waiting = true;
                ids = new List<String>();
                strs = new List<String>();
            }
        }
        /// <summary>
        /// Non-null from a successful SetupStringWatch until WaitForString finishes. While set, a
        /// second SetupStringWatch returns TE_BUSY.
        /// </summary>
        WaitControl waitForStringControl;

        /// <summary>
        /// In design mode only the designer container is built, and no native session or timer
        /// exists. At run time the order matters: the shared manager must exist before
        /// registerSession, and the id it returns is needed by createNativeSession. The timer is
        /// configured but left stopped until SessionStart enables it. Exceptions thrown here are
        /// caught and discarded.
        /// </summary>
        public TTSession()
        {
            InitializeComponent();

            try
            {
                if (DesignMode != true)
                {
                    if (m_tterm == null)
                    {
                        m_tterm = new TTermMgr();
                    }
                    m_internalId = m_tterm.registerSession(this);
                    m_sessionId = TTermMgr.createNativeSession(m_internalId);

                    // Set up timer for processing TTerm session incoming events.
                    m_timer = new System.Timers.Timer();
                    // Interval in milliseconds between the end of one pump and the next tick.
                    m_timer.Interval = 100;
                    m_timer.Elapsed += new ElapsedEventHandler(DoEvents);
                    // With AutoReset off each start yields a single Elapsed call. DoEvents(source,
                    // e) re-arms the timer after pumping, so the next tick is scheduled only after
                    // that pump returns.
                    m_timer.AutoReset = false;

                    m_cursor = new ScreenPosition();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The designer gets a fixed placeholder and setting the value there does nothing, so no
        /// native call runs without a session. At run time both the getter and the setter go
        /// through the native string property "Host".
        /// </summary>
        public string Host
        {
            get
            {
                string Host;
                if (DesignMode == true)
                {
                    Host = "host";
                }
                else
                {
                    PropGetValue("Host", out Host);
                }
                return Host;
            }

            set
            {
                if (DesignMode != true)
                {
                    PropSetValue("Host", value);
                }
            }
        }

        /// <summary>
        /// The property name depends on the current comms module: "PortNo" when the module id is
        /// exactly "telnet", otherwise "Port". For example, after SetCommsModule("telnet"),
        /// assigning Port = "23" writes PortNo. Set the comms module before the port, or the value
        /// lands under the other module's name. The designer sees "23".
        /// </summary>
        public string Port
        {
            get
            {
                string port, commMod;
                if (DesignMode == true)
                {
                    port = "23";
                }
                else
                {
                    GetCommsModule(out commMod);
                    if (commMod == "telnet")
                        PropGetValue("PortNo", out port);
                    else
                        PropGetValue("Port", out port);
                }
                return port;
            }

            set
            {
                if (DesignMode != true)
                {
                    string commMod;
                    GetCommsModule(out commMod);
                    if (commMod == "telnet")
                        PropSetValue("PortNo", value);
                    else
                        PropSetValue("Port", value);
                }
            }
        }

        public KbdMacroModes KbdMacroMode
        {
            get
            {
                return m_kbdMacroMode;
            }

            set
            {
                m_kbdMacroMode = value;
            }
        }

        /// <summary>
        /// Timer handler: runs one native pump and then re-enables the one-shot timer.
        /// System.Timers.Timer calls this on a thread-pool thread because no SynchronizingObject is
        /// set here.
        /// </summary>
        public void DoEvents(System.Object source, ElapsedEventArgs e)
        {
            TTermMgr.doEvents(m_sessionId);
            m_timer.Enabled = true;
        }

        /// <summary>
        /// Single manual pump for callers that poll without the timer. It does not touch the timer.
        /// </summary>
        public void DoEvents()
        {
            TTermMgr.doEvents(m_sessionId);
        }

        /******************************************************************************************************
         * Methods
         ******************************************************************************************************/

        public TTResult LoadProfile(uint profileId)
        {
            // Passes the profile id straight to the native session. The result code is returned
            // unchanged.
            return TTermMgr.loadProfile(m_sessionId, profileId);
        }

        public TTResult LoadProfileByName(string profileName)
        {
            return TTermMgr.loadProfileByName(m_sessionId, profileName);
        }

        public string GetProfileId()
        {
            return TTermMgr.getProfileId(m_sessionId);
        }

        /// <summary>
        /// Polling is armed before the native start, so timer ticks are already scheduled when the
        /// session comes up.
        /// </summary>
        public TTResult SessionStart()
        {
            m_timer.Enabled = true;

            return TTermMgr.sessionStart(m_sessionId);
        }

        /// <summary>
        /// Polling is stopped first, so no new timer tick pumps events into a session that is being
        /// shut down. Dispose also calls this method.
        /// </summary>
        public TTResult SessionShutdown()
        {
            m_timer.Enabled = false;
            return TTermMgr.sessionShutdown(m_sessionId);
        }

        /// <summary>
        /// Only a TT_OK result touches the cache, and it sets it to ccsConnecting. The final
        /// connected or failed state arrives later as a ConnectState event. On failure the cache
        /// keeps whatever value it had before.
        /// </summary>
        public TTResult CommConnect()
        {
            TTResult status = TTermMgr.commConnect(m_sessionId);
            if (status == TTResult.TT_OK)
            {
                m_commState = CommConnectState.ccsConnecting;
            }
            return status;
        }

        /// <summary>
        /// Leaves m_commState alone. The cache changes only when the resulting ConnectState event
        /// is dispatched.
        /// </summary>
        public TTResult CommDisconnect()
        {
            return TTermMgr.commDisconnect(m_sessionId);
        }

        public TTResult CommBreak()
        {
            return TTermMgr.commBreak(m_sessionId);
        }

        public TTResult CommUnlock()
        {
            return TTermMgr.commUnlockFlow(m_sessionId);
        }

        /// <summary>
        /// Returns the cached value, which can lag behind the native side until the next
        /// ConnectState event has been pumped.
        /// </summary>
        public CommConnectState GetConnectState()
        {
            return m_commState;
        }

        /// <summary>
        /// Two-step read: the native call fills a JSON string, which is parsed only when the result
        /// is TT_OK. On any other code lineData stays null. A parse failure is rethrown to the
        /// caller as an exception, not turned into a result code.
        /// </summary>
        public TTResult GetLineData(int row, out LineData lineData)
        {
            TTResult rc = TTResult.TT_OK;
            string jsonStr = "";
            lineData = null;
            rc = TTermMgr.getLineData(m_sessionId, row, out jsonStr);
            if (rc == TTResult.TT_OK)
            {
                try
                {
                    lineData = JsonConvert.DeserializeObject<LineData>(jsonStr);
                }
                catch (Exception e)
                {
                    e.ToString();
                    throw;
                }

            }
            return rc;
        }

        /// <summary>
        /// Same JSON pattern as GetLineData. SetupScreenStringWatch uses the height and width from
        /// this reply to fill m_screenSize.
        /// </summary>
        public TTResult DispGetImageInfo(out ScreenImageInfo screenImageInfo)
        {
            TTResult rc = TTResult.TT_OK;
            string jsonStr = "";
            screenImageInfo = null;
            rc = TTermMgr.dispGetImageInfo(m_sessionId, out jsonStr);
            if (rc == TTResult.TT_OK)
            {
                try
                {
                    screenImageInfo = JsonConvert.DeserializeObject<ScreenImageInfo>(jsonStr);
                }
                catch (Exception e)
                {
                    e.ToString();
                    throw;
                }

            }
            return rc;
        }

        /// <summary>
        /// Raw key event passed through unchanged. The meaning of keyCode, ch and action is left to
        /// the native side.
        /// </summary>
        public TTResult KeyPress(int keyCode, int ch, int action)
        {
            return TTermMgr.keyPress(m_sessionId, keyCode, ch, action);
        }

        /// <summary>
        /// Full macro parsing. It differs from KbdRaw only in the MacroParserOptions value, and
        /// both follow the current KbdMacroMode.
        /// </summary>
        public TTResult KbdMacro(string text)
        {
            return InsertKeyMacro(text, MacroParserOptions.mpoFullMacro);
        }

        public TTResult KbdRaw(string text)
        {
            return InsertKeyMacro(text, MacroParserOptions.mpoRaw);
        }

        /// <summary>
        /// Any mode other than KBDMACRO_ASYNC takes the blocking path.
        /// </summary>
        public TTResult InsertKeyMacro(string text, MacroParserOptions options)
        {
            // Asynchronous or synchronous.
            if (m_kbdMacroMode == KbdMacroModes.KBDMACRO_ASYNC)
            {
                return InsertKeyMacroAsync(text, options);
            }
            else
            {
                return InsertKeyMacroSync(text, options);
            }
        }

        /// <summary>
        /// Returns as soon as the native side has accepted or refused the macro, without waiting
        /// for it to run.
        /// </summary>
        public TTResult InsertKeyMacroAsync(string text, MacroParserOptions options)
        {
            return TTermMgr.insertKeyMacro(m_sessionId, text, (int)options);
        }

        /// <summary>
        /// Blocks the calling thread until a Macro event reports a false state. There is no timeout
        /// on this path.
        /// </summary>
        public TTResult InsertKeyMacroSync(string text, MacroParserOptions options)
        {
            // Set before the macro is queued, so a completion reported by a Macro event at any
            // point after queuing is not overwritten by this assignment.
            m_macroState = true;

            // Start the asynchronous macro. 
            TTResult rc = TTermMgr.insertKeyMacro(m_sessionId, text, (int)options);
            // If queuing fails, the flag is reset so the pending state does not outlive a macro
            // that never started. The native code is returned as is.
            if (rc != TTResult.TT_OK)
            {
                // There was an error.
                m_macroState = false;
                return rc;
            }

            // Wait for the asynchronous macro to finish.
            while (m_macroState == true)
            {
                // Wait.
                TTermMgr.doEvents(m_sessionId);
                // Each pass pumps native events, which is the path by which onMacro updates the
                // flag. The sleep keeps the loop from spinning.
                System.Threading.Thread.Sleep(10); // Don't consume so much CPU.
            }
            return rc;
        }

        public TTResult InputEmKey(int emkey)
        {
            return TTermMgr.inputEmKey(m_sessionId, emkey);
        }

        /// <summary>
        /// Returns the native value directly as an int, with no conversion here.
        /// </summary>
        public int GetBackgroundColor()
        {
            return TTermMgr.getBackgroundColour(m_sessionId);
        }

        /// <summary>
        /// The native result code is ignored, and whatever string comes back is parsed. The Palette
        /// created first is replaced by the parsed object. A parse failure is rethrown, so callers
        /// see an exception rather than a result code.
        /// </summary>
        public void GetPalette(out Palette palette)
        {
            palette = new Palette();
            string jsonStr = "";
            TTermMgr.getPalette(m_sessionId, out jsonStr);
            try
            {
                palette = JsonConvert.DeserializeObject<Palette>(jsonStr);
            }
            catch (Exception e)
            {
                // Test. Track down dud returns.
                e.ToString();
                throw;
            }
        }

        /// <summary>
        /// Forwards the event id and flag. No local state records which events are enabled;
        /// IsEventEnabled asks the native side each time.
        /// </summary>
        public void EnableEvent(int eventId, bool enable)
        {
            TTermMgr.enableEvent(m_sessionId, eventId, enable);
        }

        public bool IsEventEnabled(int eventId)
        {
            return TTermMgr.isEventEnabled(m_sessionId, eventId);
        }

        public int GetHistoryLines()
        {
            return TTermMgr.getHistoryLines(m_sessionId);
        }

        /// <summary>
        /// Row range passed through unchanged. Any resulting change is left to the native side and
        /// its events.
        /// </summary>
        public void LoadHistoryLines(int fromRow, int toRow)
        {
            TTermMgr.loadHistoryLines(m_sessionId, fromRow, toRow);
        }

        /// <summary>
        /// Same shape as GetPalette: native status ignored, the reply parsed, and parse errors
        /// rethrown.
        /// </summary>
        public void GetCursorAttributes(out CursorAttributes ca)
        {
            ca = new CursorAttributes();
            string jsonStr = "";
            TTermMgr.getCursorAttributes(m_sessionId, out jsonStr);
            try
            {
                ca = JsonConvert.DeserializeObject<CursorAttributes>(jsonStr);
            }
            catch (Exception e)
            {
                // Test. Track down dud returns.
                e.ToString();
                throw;
            }
        }

        /// <summary>
        /// The zone enum is cast to its int value for the native call.
        /// </summary>
        public TTResult DispClear(ScreenSelectionZones zones)
        {
            return TTermMgr.dispClear(m_sessionId, (int)zones);
        }

        /// <summary>
        /// Also called by eventDispatcher on every ImageChanged event to refresh m_cursor. A
        /// malformed reply therefore throws out of event dispatch as well.
        /// </summary>
        public void DispGetCursorPos(out ScreenPosition posn)
        {
            string jsonStr = "";
            posn = new ScreenPosition();
            TTermMgr.dispGetCursorPos(m_sessionId, out jsonStr);
            try
            {
                posn = JsonConvert.DeserializeObject<ScreenPosition>(jsonStr);
            }
            catch (Exception e)
            {
                // Test. Track down dud returns.
                e.ToString();
                throw;
            }
        }

        /// <summary>
        /// Row and column go through unchanged. m_cursor is not updated here, only on the next
        /// ImageChanged event.
        /// </summary>
        public TTResult DispSetCursorPos(int row, int col)
        {
            return TTermMgr.dispSetCursorPos(m_sessionId, row, col);
        }

        /// <summary>
        /// Sequence: the native side cuts the selection and returns its text, the text goes to the
        /// clipboard only when the result is TT_OK and non-empty, and then the selection is removed
        /// whatever the result.
        /// </summary>
        public TTResult Cut()
        {
            String clipText;

            TTResult rc = TTermMgr.dispCutSelectedText(m_sessionId, "clip.utf8", out clipText);

            // Windows Forms clipboard calls need a single-threaded apartment thread, so they go
            // through RunOnSta instead of running directly on a possibly MTA caller, such as a
            // timer thread.
            if ((rc == TTResult.TT_OK) && (clipText.Length > 0))
            {
                // Put the selected text on the clipboard.
                RunOnSta(() => Clipboard.SetText(clipText));
            }

            // Deselect.
            TTermMgr.dispRemoveSelect(m_sessionId);

            return rc;
        }

        /// <summary>
        /// Same sequence as Cut, but the text is only read, not cut. The selection is still removed
        /// afterwards.
        /// </summary>
        public TTResult Copy()
        {
            String clipText;

            TTResult rc = TTermMgr.dispGetSelectedText(m_sessionId, "clip.utf8", out clipText);

            // Empty selections leave the clipboard untouched, so a previous clipboard entry
            // survives a copy of nothing.
            if ((rc == TTResult.TT_OK) && (clipText.Length > 0))
            {
                // Put the selected text on the clipboard.
                RunOnSta(() => Clipboard.SetText(clipText));
            }

            // Deselect.
            TTermMgr.dispRemoveSelect(m_sessionId);

            return rc;
        }

        /// <summary>
        /// Returns TT_OK without any native call when the clipboard holds no text. Otherwise it
        /// returns the native paste result.
        /// </summary>
        public TTResult Paste()
        {
            TTResult rc = TTResult.TT_OK;

            string text = null;
            // The lambda writes the captured local. RunOnSta has finished the action, inline or
            // after joining its thread, before the null check below reads it.
            RunOnSta(() =>
            {
                if (Clipboard.ContainsText(TextDataFormat.Text))
                    text = Clipboard.GetText(TextDataFormat.Text);
            });
            if (text != null)
            {
                rc = TTermMgr.paste(m_sessionId, text);
            }
            return rc;
        }

        /// <summary>
        /// Runs the action in a single-threaded apartment and blocks until it finishes. If the
        /// caller is already STA, the action runs inline; otherwise a dedicated STA thread runs it.
        /// </summary>
        private static void RunOnSta(ThreadStart action)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                action();
                return;
            }
            Exception error = null;
            Thread t = new Thread(() =>
            {
                // The exception is caught on the worker thread and stored. If it escaped there it
                // would be an unhandled exception on a separate thread instead of reaching this
                // caller.
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            // Apartment state must be set before Start for it to take effect.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Join makes the call synchronous. Anything the action wrote is complete when this
            // returns, and a stored exception is rethrown on the caller's thread.
            t.Join();
            if (error != null)
                throw error;
        }

        public TTResult PasteNext()
        {
            return TTermMgr.pasteNext(m_sessionId);
        }

        public TTResult GetCurrentHost(out string host)
        {
            return TTermMgr.getCurrentHost(m_sessionId, out host);
        }

        public TTResult GetEmModule(out string moduleId)
        {
            return TTermMgr.getEmModule(m_sessionId, out moduleId);
        }

        /// <summary>
        /// Also used by the Port property to decide between the "PortNo" and "Port" property names.
        /// </summary>
        public TTResult GetCommsModule(out string moduleId)
        {
            return TTermMgr.getCommsModule(m_sessionId, out moduleId);
        }

        private TTResult GetFtModule(out string moduleId)
        {
            return TTermMgr.getFtModule(m_sessionId, out moduleId);
        }

        public TTResult SetEmModule(string moduleId)
        {
            return TTermMgr.setEmModule(m_sessionId, moduleId);
        }

        public TTResult SetCommsModule(string moduleId)
        {
            return TTermMgr.setCommsModule(m_sessionId, moduleId);
        }

        private TTResult SetFtModule(string moduleId)
        {
            return TTermMgr.setFtModule(m_sessionId, moduleId);
        }

        /// <summary>
        /// The native status is ignored and the reply is parsed as a Selection. A parse failure is
        /// rethrown after the out value is set to null.
        /// </summary>
        internal void DispGetSelect(out Selection selection)
        {
            string jsonStr;
            TTermMgr.dispGetSelect(m_sessionId, out jsonStr);

            try
            {
                selection = JsonConvert.DeserializeObject<Selection>(jsonStr);
            }
            catch (Exception e)
            {
                // Test. Track down dud returns.
                e.ToString();
                selection = null;
                throw;
            }
        }

        /// <summary>
        /// The selection is serialized to JSON before the call, the reverse of how DispGetSelect
        /// reads one back.
        /// </summary>
        internal void DispSelectRegion(Selection selection)
        {
            String jsonStr = JsonConvert.SerializeObject(selection);
            TTermMgr.dispSelectRegion(m_sessionId, jsonStr);
        }

        internal void DispSelect(ScreenSelectionZones zones)
        {
            TTermMgr.dispSelect(m_sessionId, (int)zones);
        }

        internal void DispRemoveSelect()
        {
            TTermMgr.dispRemoveSelect(m_sessionId);
        }

        public void ReplyToQueryUser(ulong eventInstanceId, UserMessageResponseValues response)
        {
            TTermMgr.replyToQueryUser(m_sessionId, eventInstanceId, response);
        }

        /// <summary>
        /// Forwards the caller's answer with the given instance id and login values. The password
        /// travels as a plain string argument.
        /// </summary>
        public void ReplyToPromptLogin(ulong eventInstanceId, bool ok, string host, string username, string password, int port, string luname)
        {
            TTermMgr.replyToPromptLogin(m_sessionId, eventInstanceId, ok, host, username, password, port, luname);
        }

        public void ReplyToPromptLoginParam(ulong eventInstanceId, bool ok, string value)
        {
            TTermMgr.replyToPromptLoginParam(m_sessionId, eventInstanceId, ok, value);
        }

        /// <summary>
        /// rc starts as TE_FAIL and keeps that value only if the native call itself throws. If the
        /// native call returns but the JSON cannot be parsed, rc holds the native code while chars
        /// is null. Callers should therefore check chars for null as well as the code.
        /// </summary>
        public TTResult DispReadText(int rowStart, int colStart, int length, out char[] chars)
        {
            TTResult rc = TTResult.TE_FAIL;

            try
            {
                string jsonStr;
                rc = TTermMgr.dispReadText(m_sessionId, rowStart, colStart, length, out jsonStr);

                LineText lineData = JsonConvert.DeserializeObject<LineText>(jsonStr);
                chars = lineData.chars;
            }
            catch (Exception)
            {
                chars = null;
            }

            return rc;
        }

        /// <summary>
        /// Same contract as DispReadText, here for one uint attribute value per character: a parse
        /// failure leaves attr null while rc may hold the native code.
        /// </summary>
        public TTResult DispReadAttrs(int rowStart, int colStart, int length, out uint[] attr)
        {
            TTResult rc = TTResult.TE_FAIL;

            try
            {
                string jsonStr;
                rc = TTermMgr.dispReadAttrs(m_sessionId, rowStart, colStart, length, out jsonStr);

                LineCharAttrs lineData = JsonConvert.DeserializeObject<LineCharAttrs>(jsonStr);
                attr = lineData.attr;
            }
            catch (Exception)
            {
                attr = null;
            }

            return rc;
        }

        /// <summary>
        /// One JSON reply carries both the foreground and background arrays. On any exception both
        /// outputs are null together, and rc follows the same rules as DispReadText.
        /// </summary>
        public TTResult DispReadColors(int rowStart, int colStart, int length, out Color[] fg, out Color[] bg)
        {
            TTResult rc = TTResult.TE_FAIL;

            try
            {
                string jsonStr;
                rc = TTermMgr.dispReadColours(m_sessionId, rowStart, colStart, length, out jsonStr);

                LineColors lineData = JsonConvert.DeserializeObject<LineColors>(jsonStr);
                fg = lineData.fg;
                bg = lineData.bg;
            }
            catch (Exception)
            {
                fg = null;
                bg = null;
            }

            return rc;
        }

        /// <summary>
        /// Unlike the other read methods, this takes a row range (rowStart to rowEnd) instead of a
        /// start position and a length. Failures produce null the same way.
        /// </summary>
        public TTResult DispReadLineAttrs(int rowStart, int rowEnd, out uint[] lineAttrs)
        {
            TTResult rc = TTResult.TE_FAIL;

            try
            {
                string jsonStr;
                rc = TTermMgr.readLineAttrs(m_sessionId, rowStart, rowEnd, out jsonStr);

                LineAttrs lineData = JsonConvert.DeserializeObject<LineAttrs>(jsonStr);
                lineAttrs = lineData.lineAttr;
            }
            catch (Exception)
            {
                lineAttrs = null;
            }

            return rc;
        }

        public TTResult CaptureStart(string filename)
        {
            return TTermMgr.captureStart(m_sessionId, filename, 0);
        }

        public TTResult CaptureStop()
        {
            return TTermMgr.captureStop(m_sessionId);
        }

        public TTResult EmGetKeyboardState(out KeyboardState kbdState)
        {
            return TTermMgr.emGetKeyboardState(m_sessionId, out kbdState);
        }

        public TTResult PropSetValue(string name, string value)
        {
            return TTermMgr.propSetValueS(m_sessionId, name, value);
        }

        public TTResult PropSetValue(string name, bool value)
        {
            return TTermMgr.propSetValueB(m_sessionId, name, value);
        }

        public TTResult PropSetValue(string name, int value)
        {
            return TTermMgr.propSetValueI(m_sessionId, name, value);
        }

        /// <summary>
        /// Getters pick their native variant by the declared out type. The caller must know each
        /// property's type, because the string getter does not reach the bool or int variants.
        /// </summary>
        public TTResult PropGetValue(string name, out string value)
        {
            return TTermMgr.propGetValueS(m_sessionId, name, out value);
        }

        public TTResult PropGetValue(string name, out bool value)
        {
            return TTermMgr.propGetValueB(m_sessionId, name, out value);
        }

        public TTResult PropGetValue(string name, out int value)
        {
            return TTermMgr.propGetValueI(m_sessionId, name, out value);
        }

        /// <summary>
        /// scanMode is cast to int for the native call. fieldInfo is parsed only on TT_OK, and a
        /// parse error is rethrown.
        /// </summary>
        public TTResult EmGetField(FieldGetMode scanMode, out EmFieldInfo fieldInfo)
        {
            fieldInfo = null;
            TTResult rc = TTResult.TT_OK;
            string jsonStr = "";
            rc = TTermMgr.emGetField(m_sessionId, (int)scanMode, out jsonStr);
            if (rc == TTResult.TT_OK)
            {
                try
                {
                    fieldInfo = JsonConvert.DeserializeObject<EmFieldInfo>(jsonStr);
                }
                catch (Exception e)
                {
                    e.ToString();
                    throw;
                }

            }
            return rc;
        }

        /// <summary>
        /// Same pattern as EmGetField, but the field is located by row and column instead of a scan
        /// mode.
        /// </summary>
        public TTResult EmGetFieldAt(int row, int col, out EmFieldInfo fieldInfo)
        {
            fieldInfo = null;
            TTResult rc = TTResult.TT_OK;
            string jsonStr = "";
            rc = TTermMgr.emGetFieldAt(m_sessionId, row, col, out jsonStr);
            if (rc == TTResult.TT_OK)
            {
                try
                {
                    fieldInfo = JsonConvert.DeserializeObject<EmFieldInfo>(jsonStr);
                }
                catch (Exception e)
                {
                    e.ToString();
                    throw;
                }

            }
            return rc;
        }

        public TTResult EmReadFieldText(int row, int col, out string text)
        {
            return TTermMgr.emReadFieldText(m_sessionId, row, col, out text);
        }

        public TTResult EmWriteFieldText(int row, int col, string text)
        {
            return TTermMgr.emWriteFieldText(m_sessionId, row, col, text);
        }

        public TTResult EmReadText(int row, int col, int length, out string text)
        {
            return TTermMgr.emReadText(m_sessionId, row, col, length, out text);
        }

        public TTResult EmWriteText(int row, int col, string text)
        {
            return TTermMgr.emWriteText(m_sessionId, row, col, text);
        }

        /// <summary>
        /// Set, clear and toggle all take the same int argument and forward it unchanged.
        /// GetPauseStates reads the current value back from the native side.
        /// </summary>
        internal void SetPauseStates(int pauseStates)
        {
            TTermMgr.setPauseStates(m_sessionId, pauseStates);
        }

        internal void ClearPauseStates(int pauseStates)
        {
            TTermMgr.clearPauseStates(m_sessionId, pauseStates);
        }

        internal void TogglePauseStates(int pauseStates)
        {
            TTermMgr.togglePauseStates(m_sessionId, pauseStates);
        }

        internal int GetPauseStates()
        {
            return TTermMgr.getPauseStates(m_sessionId);
        }

        // #.2.8.7. Watching Backend for Strings
        public TTResult AddWatchString(string text, uint options, uint timeout, out string id)
        {
            // Low-level watch with no local bookkeeping. SetupStringWatch and WaitForString clear
            // all watch strings, so watches added here are removed when either of them runs.
            return TTermMgr.addWatchString(m_sessionId, text, options, timeout, out id);
        }

        public TTResult CancelWatchString(string id)
        {
            return TTermMgr.cancelWatchString(m_sessionId, id);
        }

        public TTResult ClearAllWatchStrings()
        {
            return TTermMgr.clearAllWatchStrings(m_sessionId);
        }

        public bool WatchStringsActive()
        {
            return TTermMgr.watchStringsActive(m_sessionId);
        }

        // #. 2.8.8. Watching the Screen for Strings
        public TTResult AddWatchScreenString(string text, ScreenPosition from, ScreenPosition to, WatchScreenFlags options, out string id)
        {
            // The from and to positions are unpacked into four row and column integers for the
            // native call.
            return TTermMgr.addWatchScreenString(m_sessionId, text, from.row, from.col, to.row, to.col, options, out id);
        }

        public TTResult CancelWatchScreenString(string id)
        {
            return TTermMgr.cancelWatchScreenString(m_sessionId, id);
        }

        public TTResult ClearAllWatchScreenStrings()
        {
            // SetupScreenStringWatch and WaitForScreenString also call this method, so a screen
            // watch added manually does not survive them.
            return TTermMgr.clearAllWatchScreenStrings(m_sessionId);
        }

        // #.2.9.0. Waiting for Strings from the Host
        // SetupStringWatch, WaitForString. 
        // Session_watchStringEvent() is called for each watched string that is received from the host.

        public TTResult SetupStringWatch(uint timeout, params string[] strings)
        {
            // Default result. It is replaced by the result of the first native call below.
            TTResult rc = TTResult.TE_FAIL;

            // An empty argument list is reported as TE_BUSY, the same code as an already pending
            // wait.
            if ((strings.Length == 0) || (waitForStringControl != null))
            {
                return TTResult.TE_BUSY;
            }
            else
            {
                // The control object is claimed before any native call. A failure further down
                // resets it to null so a later setup can try again.
                waitForStringControl = new WaitControl();
            }

            // If the TT engine was already watching strings we would start to get
            // unrequired events, so cancel them. 
            rc = TTermMgr.clearAllWatchStrings(m_sessionId);
            // Watches are added only if clearing earlier ones succeeded. Otherwise the control is
            // dropped and the clear's result is returned.
            if (rc == TTResult.TT_OK)
            {
                for (int i = 0; i < strings.Length; i++)
                {
                    string id;
                    // Every string gets options 0 and the same timeout. The returned id is not
                    // kept, because WaitForString matches by text rather than by id.
                    rc = TTermMgr.addWatchString(m_sessionId, strings[i], 0, timeout, out id);
                    if (rc != TTResult.TT_OK)
                    {
                        break;
                    }

                    // Texts are recorded only after the native side accepts them, so the positions
                    // in strs follow the order of accepted watches.
                    waitForStringControl.strs.Add(strings[i]);

                }
                // The handler is attached only when every string was accepted, so a failed setup
                // does not receive watch events.
                if (rc == TTResult.TT_OK)
                {
                    // Watch strings event.
                    WatchStringEvent += Session_watchStringEvent;
                }
                else
                {
                    // Removes any watches that had already been added before the failure, and
                    // frees the control for a later setup.
                    TTermMgr.clearAllWatchStrings(m_sessionId);
                    waitForStringControl = null;
                }
            }
            else
            {
                waitForStringControl = null;
            }

            return rc;
        }

        /// <summary>
        /// Must follow a successful SetupStringWatch. This method has no timeout of its own; the
        /// loop ends only when Session_watchStringEvent clears waiting. That depends on the timeout
        /// given at setup producing a watch event.
        /// </summary>
        public TTResult WaitForString(out int found, out string str)
        {
            TTResult rc = TTResult.TE_FAIL;
            found = -1; // Sane default value.
            str = "";

            // Without a pending setup it returns TE_FAIL at once, leaves found at -1 and changes
            // nothing.
            if ((waitForStringControl == null) || (waitForStringControl.strs.Count == 0))
            {
                return TTResult.TE_FAIL;
            }

            // Wait.
            while (waitForStringControl.waiting == true)
            {
                // Wait.
                TTermMgr.doEvents(m_sessionId);
                // Each pass pumps native events, the path by which the watch handler is reached,
                // then sleeps briefly.
                Thread.Sleep(10); // Don't consume so much CPU.
            }

            // A non-null stringFound means a watch matched. Example: after SetupStringWatch(t,
            // "login:", "Password:"), a match on "Password:" gives found = 1, str = "Password:",
            // rc = TT_OK.
            if (waitForStringControl.stringFound != null)
            {
                // If the same text was watched twice, the first index wins. A matched text not
                // found in strs leaves rc as TE_FAIL and found as -1.
                for (int i = 0; i < waitForStringControl.strs.Count; i++)
                {
                    if (waitForStringControl.strs[i] == waitForStringControl.stringFound)
                    {
                        found = i;
                        rc = TTResult.TT_OK;
                        str = waitForStringControl.strs[i];
                        break;
                    }
                }
            }
            else
            {
                rc = TTResult.TE_TIMEOUT;
            }

            // Whatever happened, we are no longer interested in more string events.
            WatchStringEvent -= Session_watchStringEvent;
            // Cleanup runs on every outcome: unsubscribe, clear the native watches and free the
            // control, so the next SetupStringWatch is not refused as busy.
            TTermMgr.clearAllWatchStrings(m_sessionId);

            waitForStringControl = null;
            return rc;
        }

        /// <summary>
        /// Called for each WatchString event while a string wait is set up. WS_START is ignored;
        /// WS_STOP records the id and text and ends the wait, and stringFound left null is what
        /// WaitForString treats as a timeout.
        /// </summary>
        private void Session_watchStringEvent(object sender, WatchStringEventArgs e)
        {
            // States are read through the WatchScreenStates enum even though this handler serves
            // plain string watches.
            switch ((WatchScreenStates)e.state)
            {
                case WatchScreenStates.WS_START: // Watching started.
                    return;

                case WatchScreenStates.WS_STOP: // Watching done.
                    waitForStringControl.idFound = e.id;
                    waitForStringControl.stringFound = e.str;
                    break;
            }
            // Any state other than WS_START also reaches this line, so an unlisted state ends the
            // wait with stringFound still null.
            waitForStringControl.waiting = false;
        }

        // 2.8.6. Waiting for Strings at a Screen Position
        // SetupScreenStringWatch, WaitForScreenString
        // Session_watchScreenStringEvent is called for each watched string received at a given location.

        public TTResult SetupScreenStringWatch(params Object[] list)
        {
            // Arguments form a flat list. Each watch is a string, then a WatchScreenFlags value,
            // then row and col unless the flags equal WSF_INSCREEN, then rowEnd and colEnd for
            // WSF_INRECT. Example: ("READY", WSF_ATLOCATION, 3, 10, "ERR", WSF_INRECT, 20, 0, 23,
            // 79) defines two watches, indexes 0 and 1.
            TTResult rc = TTResult.TE_FAIL;

            // An empty list and an already pending screen wait both return TE_BUSY.
            if ((list.Length == 0) || (waitForScreenStringControl != null))
            {
                return TTResult.TE_BUSY;
            }

            // Set screensize if we don't know it.
            if (m_screenSize == null)
            {
                // If the image info cannot be read, m_screenSize stays null. Only the ranges that
                // need the screen size then fail below.
                ScreenImageInfo screenImageInfo;
                rc = DispGetImageInfo(out screenImageInfo);
                if (rc == TTResult.TT_OK)
                {
                    m_screenSize = new ScreenSize(screenImageInfo.height, screenImageInfo.width);
                }
            }

            // Cancel previous watches that may still be active.
            rc = TTermMgr.clearAllWatchScreenStrings(m_sessionId);
            // Both plain and screen watches are cleared, and the result of the second clear
            // decides whether setup goes on.
            rc = TTermMgr.clearAllWatchStrings(m_sessionId);

            waitForScreenStringControl = new WaitControl();

            if (rc == TTResult.TT_OK)
            {
                // Get current WatchScreenString state.
                rc = TTermMgr.propGetValueB(m_sessionId, "WatchScreenStringEnabled", out waitForScreenStringControl.waitForStringsEnabled);

                // Enable screen watching.
                rc = TTermMgr.propSetValueB(m_sessionId, "WatchScreenStringEnabled", true);

                bool ok = true;
                int list_pos = 0;
                int strings = 0;
                // The loop stops at the first problem (ok false), leaving the watches added so far
                // to the cleanup after the loop.
                while ((ok) && (list_pos < list.Length))
                {
                    // A non-string where the watch text is expected ends setup with
                    // TE_INVALID_PARAM.
                    if (list[list_pos] is string)
                    {
                        string id;
                        // list_pos is advanced past each item as it is consumed, so the flag, row
                        // and column reads below take the following items in order.
                        string str = list[list_pos++].ToString();

                        // The flags must come directly after the text; anything else gives
                        // TE_INVALID_PARAM.
                        if (list[list_pos] is WatchScreenFlags)
                        {
                            WatchScreenFlags flags = (WatchScreenFlags)list[list_pos++];

                            int row = 0;
                            int col = 0;
                            // This test compares the whole flags value, while the switch below
                            // looks only at the range bits. So WSF_INSCREEN combined with another
                            // bit still reads a row and col.
                            if (flags != WatchScreenFlags.WSF_INSCREEN)
                            {
                                // Convert.ToInt32 accepts any convertible value, so boxed ints,
                                // longs or numeric strings such as "3" all work.
                                row = Convert.ToInt32(list[list_pos++]);
                                col = Convert.ToInt32(list[list_pos++]);
                            }

                            int rowEnd = 0;
                            int colEnd = 0;
                            // Masking with WSF_RANGE_MASK means flag bits outside the range field
                            // do not affect how the end point is computed.
                            switch (flags & WatchScreenFlags.WSF_RANGE_MASK)
                            {
                                case WatchScreenFlags.WSF_ATLOCATION:
                                    rowEnd = row;
                                    // The end point covers exactly the text. Example: "READY" at
                                    // (3,10) gives an end of (3, 10 + 5 - 1) = (3,14).
                                    colEnd = col + str.Length - 1;
                                    break;
                                case WatchScreenFlags.WSF_TO_EOL:
                                    // Needs the screen width. Without a known size the watch fails
                                    // with TE_FAIL.
                                    if (m_screenSize == null)
                                    {
                                        ok = false;
                                        rc = TTResult.TE_FAIL;
                                        break;
                                    }
                                    rowEnd = row;
                                    // Runs to the last column of the same row. With a width of 80,
                                    // (5,0) becomes (5,0)–(5,79).
                                    colEnd = m_screenSize.Width - 1;
                                    break;
                                case WatchScreenFlags.WSF_INSCREEN:
                                case WatchScreenFlags.WSF_TO_EOS:
                                    if (m_screenSize == null)
                                    {
                                        ok = false;
                                        rc = TTResult.TE_FAIL;
                                        break;
                                    }
                                    // Runs to the bottom-right cell. On a 24×80 screen the end is
                                    // (23,79); with WSF_INSCREEN the start stays (0,0), so the
                                    // whole screen is covered.
                                    rowEnd = m_screenSize.Height - 1;
                                    colEnd = m_screenSize.Width - 1;
                                    break;
                                case WatchScreenFlags.WSF_INRECT:
                                    // WSF_INRECT takes its end corner from the next two list
                                    // items, after row and col.
                                    rowEnd = Convert.ToInt32(list[list_pos++]);
                                    colEnd = Convert.ToInt32(list[list_pos++]);
                                    break;
                                default: // Unhandled.
                                    // Any other range value stops setup, and rc keeps the value
                                    // from the last native call.
                                    ok = false;
                                    break;
                            }

                            if (ok)
                            {
                                // The full flags value, including bits outside the range mask, is
                                // passed to the native watch together with the computed rectangle.
                                rc = TTermMgr.addWatchScreenString(m_sessionId, str, row, col, rowEnd, colEnd, flags, out id);
                                if (rc == TTResult.TT_OK)
                                {
                                    // Ids are stored in list order, and WaitForScreenString
                                    // reports a match as its index here.
                                    waitForScreenStringControl.ids.Add(id);
                                }
                                else
                                {
                                    ok = false;
                                }
                            }

                        }
                        else
                        {
                            ok = false;
                            rc = TTResult.TE_INVALID_PARAM;
                        }
                    }
                    else
                    {
                        // We are expecting a string.
                        ok = false;
                        rc = TTResult.TE_INVALID_PARAM;
                    }

                    strings++;
                }

                // The handler is attached only when every watch was added.
                if (ok)
                {
                    // Watch strings event.
                    WatchScreenStringEvent += Session_watchScreenStringEvent;
                }
                else
                {
                    // On failure the native screen watches and the control are dropped, so a later
                    // setup is not refused as busy.
                    TTermMgr.clearAllWatchScreenStrings(m_sessionId);
                    waitForScreenStringControl = null;
                }

            }
            return rc;
        }

        /// <summary>
        /// Requires a pending setup whose wait has not yet ended; otherwise it returns TE_FAIL at
        /// once with found -1 and id "". Unlike WaitForString, timeout is enforced here, in
        /// milliseconds measured by a Stopwatch.
        /// </summary>
        public TTResult WaitForScreenString(uint timeout, out int found, out string id)
        {
            TTResult rc = TTResult.TE_FAIL;
            found = -1; // Sane default value.
            id = "";

            if ((waitForScreenStringControl != null) && (waitForScreenStringControl.waiting == true))
            {
                TTermMgr.watchStringsActive(m_sessionId);

                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Exits on whichever comes first: timeout elapsed or the handler cleared waiting.
                // A match that arrives between polls is seen on the next check.
                while ((sw.ElapsedMilliseconds < timeout) && (waitForScreenStringControl.waiting == true))
                {
                    // Wait.
                    TTermMgr.doEvents(m_sessionId);
                    Thread.Sleep(10); // Don't consume so much CPU.
                }
                sw.Stop();

                // Example: ids ["a","b"] with idFound "b" gives found = 1, id = "b", rc = TT_OK.
                // An idFound that is not in the list leaves rc as TE_FAIL.
                if (waitForScreenStringControl.idFound != null)
                {
                    // A watched screen string was found. Find it.
                    for (int i = 0; i < waitForScreenStringControl.ids.Count; i++)
                    {
                        if (waitForScreenStringControl.ids[i] == waitForScreenStringControl.idFound)
                        {
                            id = waitForScreenStringControl.idFound;
                            found = i;
                            rc = TTResult.TT_OK;
                            break;
                        }
                    }
                }
                else
                {
                    // Timed out.
                    rc = TTResult.TE_TIMEOUT;
                }

                // Whatever happened, we are no longer interested in more screen string events.
                WatchScreenStringEvent -= Session_watchScreenStringEvent;

                TTermMgr.clearAllWatchScreenStrings(m_sessionId);
                // Restores the WatchScreenStringEnabled value recorded during setup, so the wait
                // leaves the property as it found it.
                TTermMgr.propSetValueB(m_sessionId, "WatchScreenStringEnabled", waitForScreenStringControl.waitForStringsEnabled);

                // Clear WaitControl.
                waitForScreenStringControl = null;
            }
            return rc;
        }

        /// <summary>
        /// Each event overwrites all match fields and ends the wait. If several events arrive
        /// before the loop checks, the last one is reported. The stored row and col are not
        /// returned by WaitForScreenString.
        /// </summary>
        private void Session_watchScreenStringEvent(object sender, WatchScreenStringEventArgs e)
        {
            waitForScreenStringControl.idFound = e.id; // Id with match.
            waitForScreenStringControl.row = e.row; // Row where matched (on screen).
            waitForScreenStringControl.col = e.col; // Col where matched (on screen).
            waitForScreenStringControl.stringFound = e.matchedText;
            waitForScreenStringControl.waiting = false;
        }

        /// <summary>
        /// Pumps once before timing, so a ready state that is already queued is seen even with
        /// timeout 0. If the state is KB_READY after that pump, the result is TT_OK without
        /// looping; otherwise it polls until ready or until timeout milliseconds pass, and returns
        /// TE_TIMEOUT.
        /// </summary>
        public TTResult WaitForKbdReady(uint timeout)
        {
            TTResult rc = TTResult.TT_OK;
            // Wait.
            TTermMgr.doEvents(m_sessionId);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while ((sw.ElapsedMilliseconds < timeout) && (m_keyboardState != KeyboardState.KB_READY))
            {
                // Wait.
                TTermMgr.doEvents(m_sessionId);
                Thread.Sleep(10); // Don't consume so much CPU.
            }
            if (m_keyboardState != KeyboardState.KB_READY)
            {
                rc = TTResult.TE_TIMEOUT;
            }
            sw.Stop();
            return rc;
        }

        public string[] GetKeymapList(string emulation)
        {
            // Static lookup by emulation name; no session handle is involved.
            return TTermMgr.GetKeymapList(emulation);
        }

        public TTResult SelectKeymap(string emulation, string keymapName)
        {
            return TTermMgr.selectKeymap(m_sessionId, emulation, keymapName);
        }

        internal event EventHandler<NewSessionEventArgs> NewSessionEvent;

        /// <summary>
        /// Each on… method copies the delegate to a local before the null check. An unsubscribe on
        /// another thread between the check and the call then cannot turn it null underneath the
        /// call.
        /// </summary>
        protected virtual void onNewSession(NewSessionEventArgs e)
        {
            EventHandler<NewSessionEventArgs> temp = NewSessionEvent;
            if (temp != null)
                temp(this, e);
        }

        /***************************************************************************************************
         * PUBLIC EVENTS
         ***************************************************************************************************/

        /*******
         * Screen events
         *******/

        public event EventHandler<ImageChangedEventArgs> ImageChangedEvent;
        protected virtual void onImageChanged(ImageChangedEventArgs e)
        {
            EventHandler<ImageChangedEventArgs> temp = ImageChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<ImageSizeChangedEventArgs> ImageSizeChangedEvent;
        /// <summary>
        /// The cached size is updated before subscribers run, so their handlers and later
        /// screen-string setups see the new dimensions.
        /// </summary>
        protected virtual void onImageSizeChanged(ImageSizeChangedEventArgs e)
        {
            // Adding some screen size handling here as this is a key event to handle.
            m_screenSize = new ScreenSize(e.height, e.width);
            EventHandler<ImageSizeChangedEventArgs> temp = ImageSizeChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<ImageUpdateEventArgs> ImageUpdateEvent;
        protected virtual void onImageUpdate(ImageUpdateEventArgs e)
        {
            EventHandler<ImageUpdateEventArgs> temp = ImageUpdateEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<CursorMovedEventArgs> CursorMovedEvent;
        protected virtual void onCursorMoved(CursorMovedEventArgs e)
        {
            EventHandler<CursorMovedEventArgs> temp = CursorMovedEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<EventArgs> PaletteChangedEvent;
        protected virtual void onPaletteChanged(EventArgs e)
        {
            EventHandler<EventArgs> temp = PaletteChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<HistoryChangedEventArgs> HistoryChangedEvent;
        protected virtual void onHistoryChanged(HistoryChangedEventArgs e)
        {
            EventHandler<HistoryChangedEventArgs> temp = HistoryChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * Session events
         *******/

        public event EventHandler<ConnectStateEventArgs> ConnectStateEvent;
        protected virtual void onConnectState(ConnectStateEventArgs e)
        {
            EventHandler<ConnectStateEventArgs> temp = ConnectStateEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<UserMessageEventArgs> UserMessageEvent;
        protected virtual void onUserMessage(UserMessageEventArgs e)
        {
            EventHandler<UserMessageEventArgs> temp = UserMessageEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<QueryUserEventArgs> QueryUserEvent;
        protected virtual void onQueryUser(QueryUserEventArgs e)
        {
            EventHandler<QueryUserEventArgs> temp = QueryUserEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<ErrorEventArgs> ErrorEvent;
        protected virtual void onError(ErrorEventArgs e)
        {
            EventHandler<ErrorEventArgs> temp = ErrorEvent;
            if (temp != null)
                temp(this, e);
        }

        private event EventHandler<SelectionChangedEventArgs> SelectionChangedEvent;
        protected virtual void onSelectionChanged(SelectionChangedEventArgs e)
        {
            EventHandler<SelectionChangedEventArgs> temp = SelectionChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<MacroEventArgs> MacroEvent;
        protected virtual void onMacro(MacroEventArgs e)
        {
            // The sync-macro flag is updated before subscribers run. InsertKeyMacroSync's loop
            // ends when this assignment stores false.
            m_macroState = e.state;

            EventHandler<MacroEventArgs> temp = MacroEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<PauseEventArgs> PauseEvent;
        protected virtual void onPause(PauseEventArgs e)
        {
            EventHandler<PauseEventArgs> temp = PauseEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<CursorAttributesChangedEventArgs> CursorAttributesChangedEvent;
        protected virtual void onCursorAttributesChanged(CursorAttributesChangedEventArgs e)
        {
            EventHandler<CursorAttributesChangedEventArgs> temp = CursorAttributesChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<PromptLoginEventArgs> PromptLoginEvent;
        protected virtual void onPromptLogin(PromptLoginEventArgs e)
        {
            EventHandler<PromptLoginEventArgs> temp = PromptLoginEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<PromptLoginParamEventArgs> PromptLoginParamEvent;
        protected virtual void onPromptLoginParam(PromptLoginParamEventArgs e)
        {
            EventHandler<PromptLoginParamEventArgs> temp = PromptLoginParamEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<ScrollActionEventArgs> ScrollActionEvent;
        protected virtual void onScrollAction(ScrollActionEventArgs e)
        {
            EventHandler<ScrollActionEventArgs> temp = ScrollActionEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<AppMessageEventArgs> AppMessageEvent;
        /// <summary>
        /// Subscribers are notified first. Then the three edit commands are carried out here, so a
        /// GUI only has to forward the message. Their result codes are discarded.
        /// </summary>
        protected virtual void onAppMessage(AppMessageEventArgs e)
        {
            EventHandler<AppMessageEventArgs> temp = AppMessageEvent;
            if (temp != null)
                temp(this, e);

            // Handled here to simplify the gui customer code. 
            // This event will pass through to the customer regardless.
            switch ((AppMessageIds)e.messageId)
            {
                case AppMessageIds.TM_EDITPASTE:
                    Paste();
                    break;
                case AppMessageIds.TM_EDITCUT:
                    Cut();
                    break;
                case AppMessageIds.TM_EDITCOPY:
                    Copy();
                    break;
                default:
                    break;
            }
        }

        /*******
         * EM events
         *******/
        public event EventHandler<FieldEnterEventArgs> FieldEnterEvent;
        protected virtual void onFieldEnter(FieldEnterEventArgs e)
        {
            EventHandler<FieldEnterEventArgs> temp = FieldEnterEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<FieldExitEventArgs> FieldExitEvent;
        protected virtual void onFieldExit(FieldExitEventArgs e)
        {
            EventHandler<FieldExitEventArgs> temp = FieldExitEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<FieldModifyEventArgs> FieldModifyEvent;
        protected virtual void onFieldModify(FieldModifyEventArgs e)
        {
            EventHandler<FieldModifyEventArgs> temp = FieldModifyEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<KeyboardStateChangeEventArgs> KeyboardStateChangeEvent;
        protected virtual void onKeyboardStateChange(KeyboardStateChangeEventArgs e)
        {
            // Caches the new state before subscribers run, which is what WaitForKbdReady polls.
            m_keyboardState = (KeyboardState)e.newState;
            EventHandler<KeyboardStateChangeEventArgs> temp = KeyboardStateChangeEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<EmChangedEventArgs> EmChangedEvent;
        protected virtual void onEmChanged(EmChangedEventArgs e)
        {
            EventHandler<EmChangedEventArgs> temp = EmChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * COM events
         *******/
        public event EventHandler<CommChangedEventArgs> CommChangedEvent;
        protected virtual void onCommChanged(CommChangedEventArgs e)
        {
            EventHandler<CommChangedEventArgs> temp = CommChangedEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * FT events
         *******/
        internal event EventHandler<FtChangedEventArgs> FtChangedEvent;
        protected virtual void onFtChanged(FtChangedEventArgs e)
        {
            EventHandler<FtChangedEventArgs> temp = FtChangedEvent;
            if (temp != null)
                temp(this, e);
        }


        /*******
         * Session events.
         *******/
        public event EventHandler<SessionStateEventArgs> SessionStateEvent;
        protected virtual void onSessionState(SessionStateEventArgs e)
        {
            EventHandler<SessionStateEventArgs> temp = SessionStateEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<ScriptRunEventArgs> ScriptRunEvent;
        protected virtual void onScriptRun(ScriptRunEventArgs e)
        {
            EventHandler<ScriptRunEventArgs> temp = ScriptRunEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<AuxportOpenEventArgs> AuxportOpenEvent;
        protected virtual void onAuxportOpen(AuxportOpenEventArgs e)
        {
            EventHandler<AuxportOpenEventArgs> temp = AuxportOpenEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<AuxportCloseEventArgs> AuxportCloseEvent;
        protected virtual void onAuxportClose(AuxportCloseEventArgs e)
        {
            EventHandler<AuxportCloseEventArgs> temp = AuxportCloseEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<AuxportDataEventArgs> AuxportDataEvent;
        protected virtual void onAuxportData(AuxportDataEventArgs e)
        {
            EventHandler<AuxportDataEventArgs> temp = AuxportDataEvent;
            if (temp != null)
                temp(this, e);
        }

        /** @} endgroup events_session */
        /** @addtogroup events_print */
        /** @{ */
        public event EventHandler<PrintOpenEventArgs> PrintOpenEvent;
        protected virtual void onPrintOpen(PrintOpenEventArgs e)
        {
            EventHandler<PrintOpenEventArgs> temp = PrintOpenEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<PrintCloseEventArgs> PrintCloseEvent;
        protected virtual void onPrintClose(PrintCloseEventArgs e)
        {
            EventHandler<PrintCloseEventArgs> temp = PrintCloseEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<PrintDataEventArgs> PrintDataEvent;
        protected virtual void onPrintData(PrintDataEventArgs e)
        {
            EventHandler<PrintDataEventArgs> temp = PrintDataEvent;
            if (temp != null)
                temp(this, e);
        }

        /** @} endgroup events_print */
        /** @addtogroup events_session */
        /** @{ */

        internal event EventHandler<ScreenUpdateEventArgs> ScreenUpdateEvent;
        protected virtual void onScreenUpdate(ScreenUpdateEventArgs e)
        {
            EventHandler<ScreenUpdateEventArgs> temp = ScreenUpdateEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<ScreenUpdate2EventArgs> ScreenUpdate2Event;
        protected virtual void onScreenUpdate2(ScreenUpdate2EventArgs e)
        {
            EventHandler<ScreenUpdate2EventArgs> temp = ScreenUpdate2Event;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<HotspotUpdateEventArgs> HotspotUpdateEvent;
        protected virtual void onHotspotUpdate(HotspotUpdateEventArgs e)
        {
            EventHandler<HotspotUpdateEventArgs> temp = HotspotUpdateEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * FileTransfer events
         *******/
        public event EventHandler<FileAvailableEventArgs> FileAvailableEvent;
        protected virtual void onFileAvailable(FileAvailableEventArgs e)
        {
            EventHandler<FileAvailableEventArgs> temp = FileAvailableEvent;
            if (temp != null)
                temp(this, e);
        }

        public event EventHandler<ProfileLoadedEventArgs> ProfileLoadedEvent;
        protected virtual void onProfileLoaded(ProfileLoadedEventArgs e)
        {
            EventHandler<ProfileLoadedEventArgs> temp = ProfileLoadedEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<AttrMapLoadedEventArgs> AttrMapLoadedEvent;
        protected virtual void onAttrMapLoaded(AttrMapLoadedEventArgs e)
        {
            EventHandler<AttrMapLoadedEventArgs> temp = AttrMapLoadedEvent;
            if (temp != null)
                temp(this, e);
        }

        internal event EventHandler<ScrollIntoViewEventArgs> ScrollIntoViewEvent;
        protected virtual void onScrollIntoView(ScrollIntoViewEventArgs e)
        {
            EventHandler<ScrollIntoViewEventArgs> temp = ScrollIntoViewEvent;
            if (temp != null)
                temp(this, e);
        }

        /** @} endgroup events_session */
        /** @addtogroup events_session */
        /** @{ */
        /*******
         * Printing events
         *******/
        public event EventHandler<PrintingEventArgs> PrintingEvent;
        protected virtual void onPrinting(PrintingEventArgs e)
        {
            EventHandler<PrintingEventArgs> temp = PrintingEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * Capturing events
         *******/
        public event EventHandler<CaptureEventArgs> CaptureEvent;
        protected virtual void onCapture(CaptureEventArgs e)
        {
            EventHandler<CaptureEventArgs> temp = CaptureEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * WatchStrings events
         *******/
        public event EventHandler<WatchStringEventArgs> WatchStringEvent;
        protected virtual void onWatchString(WatchStringEventArgs e)
        {
            EventHandler<WatchStringEventArgs> temp = WatchStringEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * WatchScreenStrings events
         *******/
        public event EventHandler<WatchScreenStringEventArgs> WatchScreenStringEvent;
        protected virtual void onWatchScreenString(WatchScreenStringEventArgs e)
        {
            EventHandler<WatchScreenStringEventArgs> temp = WatchScreenStringEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * HostQuiet events
         *******/
        public event EventHandler<HostQuietEventArgs> HostQuietEvent;
        protected virtual void onHostQuiet(HostQuietEventArgs e)
        {
            EventHandler<HostQuietEventArgs> temp = HostQuietEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * BeforeConnect events
         *******/
        internal event EventHandler<BeforeConnectEventArgs> BeforeConnectEvent;
        protected virtual void onBeforeConnect(BeforeConnectEventArgs e)
        {
            EventHandler<BeforeConnectEventArgs> temp = BeforeConnectEvent;
            if (temp != null)
                temp(this, e);
        }

        /*******
         * HostScreenUpdate events
         *******/
        public event EventHandler<HostScreenUpdateEventArgs> HostScreenUpdateEvent;
        protected virtual void onHostScreenUpdate(HostScreenUpdateEventArgs e)
        {
            EventHandler<HostScreenUpdateEventArgs> temp = HostScreenUpdateEvent;
            if (temp != null)
                temp(this, e);
        }

        /// <summary>
        /// Maps a numeric event id to its argument type: data is parsed as JSON into that type and
        /// the matching on… method raises the event. Ids with no case are ignored. Any parse or
        /// handler exception is rethrown to the caller, so one bad payload aborts that dispatch.
        /// </summary>
        public void eventDispatcher(int evtId, string method, string data)
        {
            try
            {
                switch (evtId)
                {
                    case (int)TTermEvents.ConnectState:
                        ConnectStateEventArgs e4 = JsonConvert.DeserializeObject<ConnectStateEventArgs>(data);
                        // The cache is updated before subscribers run, so GetConnectState already
                        // returns the new state inside their handlers.
                        m_commState = e4.state;
                        onConnectState(e4);
                        break;
                    case (int)TTermEvents.FieldEnter:
                        FieldEnterEventArgs e6 = JsonConvert.DeserializeObject<FieldEnterEventArgs>(data);
                        onFieldEnter(e6);
                        break;

                    case (int)TTermEvents.FieldExit:
                        FieldExitEventArgs e7 = JsonConvert.DeserializeObject<FieldExitEventArgs>(data);
                        onFieldExit(e7);
                        break;

                    case (int)TTermEvents.FieldModify:
                        FieldModifyEventArgs e8 = JsonConvert.DeserializeObject<FieldModifyEventArgs>(data);
                        onFieldModify(e8);
                        break;

                    case (int)TTermEvents.KeyboardStateChange:
                        KeyboardStateChangeEventArgs e11 = JsonConvert.DeserializeObject<KeyboardStateChangeEventArgs>(data);
                        onKeyboardStateChange(e11);
                        break;

                    case (int)TTermEvents.Printing:
                        PrintingEventArgs e12 = JsonConvert.DeserializeObject<PrintingEventArgs>(data);
                        onPrinting(e12);
                        break;

                    case (int)TTermEvents.Pause:
                        PauseEventArgs e14 = JsonConvert.DeserializeObject<PauseEventArgs>(data);
                        onPause(e14);
                        break;

                    case (int)TTermEvents.Capture:
                        CaptureEventArgs e15 = JsonConvert.DeserializeObject<CaptureEventArgs>(data);
                        onCapture(e15);
                        break;

                    case (int)TTermEvents.EmChanged:
                        EmChangedEventArgs e16 = JsonConvert.DeserializeObject<EmChangedEventArgs>(data);
                        onEmChanged(e16);
                        break;

                    case (int)TTermEvents.CommChanged:
                        CommChangedEventArgs e17 = JsonConvert.DeserializeObject<CommChangedEventArgs>(data);
                        onCommChanged(e17);
                        break;

                    case (int)TTermEvents.FtChanged:
                        FtChangedEventArgs e18 = JsonConvert.DeserializeObject<FtChangedEventArgs>(data);
                        onFtChanged(e18);
                        break;

                    case (int)TTermEvents.ImageChanged:
                        ImageChangedEventArgs e19 = JsonConvert.DeserializeObject<ImageChangedEventArgs>(data);
                        // An extra native call refreshes the cached cursor before subscribers hear
                        // about the image change.
                        DispGetCursorPos(out m_cursor);
                        onImageChanged(e19);
                        break;

                    case (int)TTermEvents.ImageSizeChanged:
                        ImageSizeChangedEventArgs e20 = JsonConvert.DeserializeObject<ImageSizeChangedEventArgs>(data);
                        onImageSizeChanged(e20);
                        break;

                    case (int)TTermEvents.ScreenUpdate2:
                        ScreenUpdate2EventArgs e21 = JsonConvert.DeserializeObject<ScreenUpdate2EventArgs>(data);
                        onScreenUpdate2(e21);
                        break;

                    case (int)TTermEvents.HotspotUpdate:
                        HotspotUpdateEventArgs e27 = JsonConvert.DeserializeObject<HotspotUpdateEventArgs>(data);
                        onHotspotUpdate(e27);
                        break;

                    case (int)TTermEvents.ScrollAction:
                        ScrollActionEventArgs e28 = JsonConvert.DeserializeObject<ScrollActionEventArgs>(data);
                        onScrollAction(e28);
                        break;

                    case (int)TTermEvents.HostQuiet:
                        HostQuietEventArgs e35 = JsonConvert.DeserializeObject<HostQuietEventArgs>(data);
                        onHostQuiet(e35);
                        break;

                    case (int)TTermEvents.WatchString:
                        WatchStringEventArgs e36 = JsonConvert.DeserializeObject<WatchStringEventArgs>(data);
                        onWatchString(e36);
                        break;

                    case (int)TTermEvents.BeforeConnect:
                        BeforeConnectEventArgs e38 = JsonConvert.DeserializeObject<BeforeConnectEventArgs>(data);
                        onBeforeConnect(e38);
                        break;
                    case (int)TTermEvents.WatchScreenString:
                        WatchScreenStringEventArgs e39 = JsonConvert.DeserializeObject<WatchScreenStringEventArgs>(data);
                        onWatchScreenString(e39);
                        break;
                    case (int)TTermEvents.Macro:
                        MacroEventArgs e44 = JsonConvert.DeserializeObject<MacroEventArgs>(data);
                        onMacro(e44);
                        break;
                    case (int)TTermEvents.AppMessage:
                        AppMessageEventArgs e46 = JsonConvert.DeserializeObject<AppMessageEventArgs>(data);
                        onAppMessage(e46);
                        break;
                    case (int)TTermEvents.QueryUser:
                        QueryUserEventArgs e47 = JsonConvert.DeserializeObject<QueryUserEventArgs>(data);
                        onQueryUser(e47);
                        break;
                    case (int)TTermEvents.ScriptRun:
                        ScriptRunEventArgs e50 = JsonConvert.DeserializeObject<ScriptRunEventArgs>(data);
                        onScriptRun(e50);
                        break;
                    case (int)TTermEvents.UserMessage:
                        UserMessageEventArgs e51 = JsonConvert.DeserializeObject<UserMessageEventArgs>(data);
                        onUserMessage(e51);
                        break;
                    case (int)TTermEvents.Error:
                        ErrorEventArgs e68 = JsonConvert.DeserializeObject<ErrorEventArgs>(data);
                        onError(e68);
                        break;
                    case (int)TTermEvents.ImageUpdate:
                        ImageUpdateEventArgs e69 = JsonConvert.DeserializeObject<ImageUpdateEventArgs>(data);
                        onImageUpdate(e69);
                        break;
                    case (int)TTermEvents.SessionState:
                        SessionStateEventArgs e53 = JsonConvert.DeserializeObject<SessionStateEventArgs>(data);
                        onSessionState(e53);
                        break;
                    case (int)TTermEvents.PromptLogin:
                        PromptLoginEventArgs e54 = JsonConvert.DeserializeObject<PromptLoginEventArgs>(data);
                        onPromptLogin(e54);
                        break;
                    case (int)TTermEvents.PromptLoginParam:
                        PromptLoginParamEventArgs e55 = JsonConvert.DeserializeObject<PromptLoginParamEventArgs>(data);
                        onPromptLoginParam(e55);
                        break;
                    case (int)TTermEvents.PrintOpen:
                        PrintOpenEventArgs e56 = JsonConvert.DeserializeObject<PrintOpenEventArgs>(data);
                        onPrintOpen(e56);
                        break;
                    case (int)TTermEvents.PrintClose:
                        PrintCloseEventArgs e57 = JsonConvert.DeserializeObject<PrintCloseEventArgs>(data);
                        onPrintClose(e57);
                        break;
                    case (int)TTermEvents.PrintData:
                        PrintDataEventArgs e58 = JsonConvert.DeserializeObject<PrintDataEventArgs>(data);
                        onPrintData(e58);
                        break;
                    case (int)TTermEvents.FileAvailable:
                        FileAvailableEventArgs e59 = JsonConvert.DeserializeObject<FileAvailableEventArgs>(data);
                        onFileAvailable(e59);
                        break;
                    case (int)TTermEvents.ProfileLoaded:
                        ProfileLoadedEventArgs e60 = JsonConvert.DeserializeObject<ProfileLoadedEventArgs>(data);
                        onProfileLoaded(e60);
                        break;
                    case (int)TTermEvents.AttrMapLoaded:
                        AttrMapLoadedEventArgs e61 = JsonConvert.DeserializeObject<AttrMapLoadedEventArgs>(data);
                        onAttrMapLoaded(e61);
                        break;
                    case (int)TTermEvents.SelectionChanged:
                        SelectionChangedEventArgs e62 = JsonConvert.DeserializeObject<SelectionChangedEventArgs>(data);
                        onSelectionChanged(e62);
                        break;
                    case (int)TTermEvents.ScrollIntoView:
                        ScrollIntoViewEventArgs e63 = JsonConvert.DeserializeObject<ScrollIntoViewEventArgs>(data);
                        onScrollIntoView(e63);
                        break;
                    case (int)TTermEvents.CursorAttributesChanged:
                        CursorAttributesChangedEventArgs e64 = JsonConvert.DeserializeObject<CursorAttributesChangedEventArgs>(data);
                        onCursorAttributesChanged(e64);
                        break;
                    case (int)TTermEvents.AuxportOpen:
                        AuxportOpenEventArgs e65 = JsonConvert.DeserializeObject<AuxportOpenEventArgs>(data);
                        onAuxportOpen(e65);
                        break;
                    case (int)TTermEvents.AuxportClose:
                        AuxportCloseEventArgs e66 = JsonConvert.DeserializeObject<AuxportCloseEventArgs>(data);
                        onAuxportClose(e66);
                        break;
                    case (int)TTermEvents.AuxportData:
                        AuxportDataEventArgs e67 = JsonConvert.DeserializeObject<AuxportDataEventArgs>(data);
                        onAuxportData(e67);
                        break;
                    case (int)TTermEvents.CursorMoved:
                        CursorMovedEventArgs e70 = JsonConvert.DeserializeObject<CursorMovedEventArgs>(data);
                        onCursorMoved(e70);
                        break;
                    case (int)TTermEvents.HistoryChanged:
                        HistoryChangedEventArgs e71 = JsonConvert.DeserializeObject<HistoryChangedEventArgs>(data);
                        onHistoryChanged(e71);
                        break;
                    case (int)TTermEvents.TabStopSet:
                    case (int)TTermEvents.TabStopCleared:
                    case (int)TTermEvents.TabStopCleared2:
                    case (int)TTermEvents.SetHeldString:
                    case (int)TTermEvents.ReplyPending:
                    case (int)TTermEvents.SoftReset:
                    case (int)TTermEvents.HardReset:
                    case (int)TTermEvents.Beep:
                        // Eight different ids share this one argument type and are all raised
                        // through HostScreenUpdateEvent.
                        HostScreenUpdateEventArgs e23 = JsonConvert.DeserializeObject<HostScreenUpdateEventArgs>(data);
                        onHostScreenUpdate(e23);
                        break;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                throw;
            }
        }

        /** @} endgroup events_session */

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed here, the polling timer is stopped and the
            // native session is shut down.
            if (disposing && (components != null))
            {
                // Releases the designer container created in InitializeComponent.
                components.Dispose();
            }
            // m_timer is null in design mode, so the native shutdown runs only for run-time
            // sessions. Shutdown happens before the timer is disposed, because SessionShutdown
            // itself disables the timer.
            if (disposing && (m_timer != null))
            {
                SessionShutdown();
                m_timer.Dispose();
            }
            // Base disposal runs last, after the native session has been shut down.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
