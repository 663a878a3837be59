/*
 * Tracks range-selection sessions opened in Excel through the add-in and polls them on a timer
 * until each one finishes. OpenRangeSelection puts the add-in into selection mode, stores the
 * session under the id the add-in returns and turns the timer on. Each tick runs DoResultRoutine,
 * which asks every session for its selection; on a ready result it reads the data, raises
 * SelectionDone and drops the session. The timer runs only while sessions are stored, and an
 * interlocked flag keeps passes from overlapping. Requests are JSON envelopes holding the contract
 * version plus either a serialized body or a session id.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Business.ExcelAddIn;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal sealed class ExcelAddInSessionManager : IDisposable
    {
        /// <summary>
        /// Keyed by the add-in session id. It is concurrent because the ping callback and the
        /// public methods both add and remove entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExcelAddInSession> _sessions;

        private readonly ExcelAddInProxySettings _settings;

        private readonly ITimer _pingTimer;

        private readonly IJsonSerializer _jsonSerializer;

        private readonly IExcelApiConnector _excelApiConnector;

        private readonly IExcelAddInConnector _excelAddInConnector;

        private readonly ISelectionResponseDataReader _selectionResponseDataReader;

        /// <summary>
        /// Holds 0 when no poll pass is running and 1 while DoResultRoutine is inside its pass; it
        /// is changed only through Interlocked.
        /// </summary>
        private long _isTimerRunning;

        internal ExcelAddInSessionManager(ExcelAddInProxySettings settings, ITimer timer, IJsonSerializer jsonSerializer, 
            IExcelApiConnector excelApiConnector, IExcelAddInConnector excelAddInConnector,
            ISelectionResponseDataReader selectionResponseDataReader)
        {
            // Only the timer is checked for null, because the constructor subscribes to it right
            // away.
            if (timer == null)
            {
                throw new ArgumentNullException(nameof(timer));
            }

            _settings = settings;
            _pingTimer = timer;
            _jsonSerializer = jsonSerializer;
            _excelApiConnector = excelApiConnector;
            _excelAddInConnector = excelAddInConnector;

            _pingTimer.Elapsed += PingTimer_Elapsed;
            // Starts disabled; CheckEnableTimer turns it on once a session is stored.
            _pingTimer.Enabled = false;
            _sessions = new ConcurrentDictionary<string, ExcelAddInSession>();
            _selectionResponseDataReader = selectionResponseDataReader;
        }

        public event EventHandler<ExcelAddInSelectionDoneEventArgs> SelectionDone;

        public string OpenRangeSelection(int processId, int? windowHwnd, bool readData)
        {
            // Connection failures surface as exceptions or a null session. A session lacking
            // either wrapper, as ExcelConnector returns after the user agrees to install, produces
            // a null id instead of an exception.
            var session = _excelAddInConnector.ConnectoToExcelAddIn(processId, windowHwnd);
            if (session is null)
            {
                throw new ExcelException("Could not connect to ExcelAddIn");
            }

            if (session.ExcelWrapper == null || session.ExcelAddIn == null)
            {
                return null;
            }

            // Asks for a plain range pick on the session's workbook, with no scope restriction and
            // no dynamic sheet.
            var indication = new IndicationRequest
            {
                Mode = IndicationMode.Range,
                WorkbookFullName = session.ExcelWrapper.FullName,
                IndicationScope = null,
                IsDynamicSheet = false,
            };
            var requestString = BuildRequest(indication);

            var response = session.ExcelAddIn.EnterSelectionMode(requestString);

            // The id in the add-in's reply becomes both the session's id and its dictionary key,
            // and later requests for this session carry it.
            var sessionToken = _jsonSerializer.Deserialize<SessionToken>(response?.Body);
            session.SessionId = sessionToken.SessionId;
            session.ReadData = readData;

            // A duplicate id throws after the add-in has already entered selection mode, and the
            // session is not stored.
            if (!_sessions.TryAdd(session.SessionId, session))
            {
                throw new ExcelException("A session with the same ID already exists");
            }

            // Enabled only after the session is stored, so the first tick finds it.
            CheckEnableTimer();

            if (_settings.ActivateWindowOnStartSession)
            {
                session.ExcelWrapper?.ActivateWindow();
            }

            return session.SessionId;
        }

        /// <summary>
        /// Removes the session first and then recomputes the timer, so polling stops when this was
        /// the last session; an unknown key does nothing further. The add-in is told to leave
        /// selection mode before both wrappers are disposed, and any failure is only traced, so the
        /// caller never sees it.
        /// </summary>
        public void CloseSession(string sessionKey)
        {
            _sessions.TryRemove(sessionKey, out ExcelAddInSession session);
            CheckEnableTimer();
            if (session == null)
            {
                return;
            }

            try
            {
                session.ExcelAddIn.ExitSelectionMode(BuildRequest(sessionKey));
                if (_settings.ActivateWindowOnCloseSession)
                {
                    session.ExcelWrapper?.ActivateWindow();
                }

                session.ExcelAddIn?.Dispose();
                session.ExcelWrapper?.Dispose();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }

        private void PingTimer_Elapsed(object sender, EventArgs e)
        {
            DoResultRoutine();
        }

        /// <summary>
        /// The compare-exchange lets only one pass run, and a tick that arrives during a pass
        /// returns at once. The timer is off for the whole pass and is recomputed in finally before
        /// the flag is cleared, so polling resumes only if sessions remain.
        /// </summary>
        private void DoResultRoutine()
        {
            var isTimerRunningInitialValue = Interlocked.CompareExchange(ref _isTimerRunning, 1, 0);
            if (isTimerRunningInitialValue == 1)
            {
                return;
            }

            try
            {
                DisableTimer();

                // Keys returns a snapshot, so the removals that happen inside this loop do not
                // disturb the iteration.
                foreach (var sessionId in _sessions.Keys)
                {
                    var session = _sessions[sessionId];
                    // A session without an add-in wrapper is skipped and stays stored.
                    if (session.ExcelAddIn == null)
                    {
                        continue;
                    }

                    try
                    {
                        // Outcomes from here on: NotReady and busy-server answers keep the session
                        // for the next tick, Ready goes on to reading, Cancel has already been
                        // removed inside ProcessUserData, and an unknown status is only traced
                        // while the session is kept.
                        var response = session.ExcelAddIn.GetSelection(BuildRequest(session.SessionId));
                        var selection = _jsonSerializer.Deserialize<SelectionResponse>(response?.Body);

                        if (!ProcessUserData(session, selection))
                        {
                            continue;
                        }

                        try
                        {
                            // The window is minimized before reading only when the session asked
                            // for data and the setting allows it.
                            if (session.ReadData && _settings.MinimizeWindowAfterRead)
                            {
                                session.ExcelWrapper?.MinimizeWindow();
                            }

                            var args = _selectionResponseDataReader.ReadDataAndBuildArgs(_excelApiConnector, session, selection);
                            SelectionDone?.Invoke(this, args);
                        }
                        finally
                        {
                            // The finally removes and disposes the session even if reading or a
                            // subscriber throws, so a Ready selection is delivered at most once.
                            RemoveAndDisposeSession(session);
                        }
                    }
                    catch (Exception exception) when ((exception as System.Runtime.InteropServices.COMException ?? exception.InnerException as System.Runtime.InteropServices.COMException)?.HResult == -2147417846 && _sessions.ContainsKey(sessionId))
                    {
                        // The COM server is busy; the session stays open for the next pass.
                    }
                    catch (Exception exception)
                    {
                        // Any other failure ends the session after it is traced. This includes a
                        // null response and a busy server for a session that has already been
                        // removed.
                        Trace.TraceError(
                            $"{nameof(ExcelAddInSessionManager)} - DoResultRoutine GetSelection exception for session {sessionId}. Exception: {exception}");
                        RemoveAndDisposeSession(session);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the per-session handler, so the finally still resets
                // the timer and the flag.
                Trace.TraceError($"{nameof(ExcelAddInSessionManager)} - DoResultRoutine exception: {exception}");
            }
            finally
            {
                CheckEnableTimer();
                Interlocked.Exchange(ref _isTimerRunning, 0);
            }
        }

        /// <summary>
        /// Returns true only for Ready. NotReady returns false and keeps the session, Cancel
        /// traces, removes and disposes it, and any other status is traced as invalid and kept. A
        /// null response throws, and the caller's general catch then ends the session. The handlers
        /// rethrow a wrong-session error, return false for the COM HRESULT that DoResultRoutine
        /// also treats as busy, rethrow other COM errors and return false for other tool
        /// exceptions.
        /// </summary>
        private bool ProcessUserData(ExcelAddInSession session, SelectionResponse selectionResponse)
        {
            if (selectionResponse == null)
            {
                throw new ArgumentNullException(nameof(selectionResponse));
            }

            bool result;

            try
            {
                switch (selectionResponse.Status)
                {
                    case SelectionStatus.NotReady:
                        return false;
                    case SelectionStatus.Ready:
                        return true;
                    case SelectionStatus.Cancel:
                        Trace.TraceInformation("ExcelAddInSessionManager - User canceled request for session " + session.SessionId);
                        RemoveAndDisposeSession(session);
                        result = false;
                        break;
                    default:
                        Trace.TraceError("ExcelAddInSessionManager - invalid response for session " + session.SessionId);
                        result = false;
                        break;
                }
            }
            catch (ExcelExpressionWrongSessionException)
            {
                Trace.TraceInformation("ExcelAddInSessionManager - Wrong session id: " + session.SessionId);
                throw;
            }
            catch (ExcelExpressionToolException e)
            {
                if (e?.InnerException is System.Runtime.InteropServices.COMException ce)
                {
                    if (ce.HResult == -2147417846)
                    {
                        return false;
                    }
                    throw;
                }
                return false;
            }

            return result;
        }

        private void DisableTimer()
        {
            _pingTimer.Enabled = false;
        }


        /// <summary>
        /// TryRemove ignores an id that is no longer stored; the wrappers are disposed either way.
        /// </summary>
        private void RemoveAndDisposeSession(ExcelAddInSession session)
        {
            _sessions.TryRemove(session.SessionId, out ExcelAddInSession excelAddInSession);

            // NOTE: assuming no call pointing to this instance will come after the session removal 
            session.ExcelAddIn?.Dispose();
            session.ExcelWrapper?.Dispose();
        }

        /// <summary>
        /// The single place that ties timer state to the session count: on with one or more
        /// sessions, off with none.
        /// </summary>
        private void CheckEnableTimer()
        {
            _pingTimer.Enabled = _sessions.Count != 0;
        }

        /// <summary>
        /// The context is serialized into Body and then the whole request is serialized again, so
        /// the body travels as a JSON string inside JSON.
        /// </summary>
        private string BuildRequest<T>(T context)
        {
            var request = new Request
            {
                ClientVersion = ExcelExpressionTool.ContractVersion,
                Body = _jsonSerializer.Serialize(context)
            };

            return _jsonSerializer.Serialize(request);
        }

        /// <summary>
        /// Session-scoped envelope used for GetSelection and ExitSelectionMode; it carries only the
        /// version and the id, with no body.
        /// </summary>
        private string BuildRequest(string sessionId)
        {
            var request = new Request
            {
                ClientVersion = ExcelExpressionTool.ContractVersion,
                SessionId = sessionId
            };

            return _jsonSerializer.Serialize(request);
        }

        /// <summary>
        /// Stops polling by disposing the timer; stored sessions and their wrappers are left as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            _pingTimer?.Dispose();
        }
    }
}
