/*
 * Polls Excel add-in selection sessions and reports whether the user finished, cancelled or failed
 * a range selection. OpenSession connects, asks the add-in to enter range selection mode,
 * registers the returned session ID and enables the ping timer. Each tick runs DoResultRoutine,
 * which asks every registered add-in for its selection, reads the range data when it is ready and
 * raises SessionEnded. _sessions is the shared state: the timer is switched on or off from its
 * count after each open, close and polling pass, and a session leaves it through CloseSession or
 * RemoveAndDisposeSession, which also dispose its wrappers.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using ExcelExpressionTool = UiPath.Excel.Activities.Design.Business.ExcelExpressionTool;
using ExcelExpressionToolException = UiPath.Excel.Activities.Design.Business.ExcelExpressionToolException;
using ExcelExpressionWrongSessionException = UiPath.Excel.Activities.Design.Business.ExcelExpressionWrongSessionException;

namespace UiPath.Excel.Activities.Design.Client
{
    internal sealed class ExcelAddInSessionManager : IDisposable
    {
        /// <summary>
        /// HRESULT that both catch sites treat as a busy COM server: the session stays open and the
        /// next tick retries it.
        /// </summary>
        private const int RpcServerCallRetryLater = -2147417846;

        /// <summary>
        /// Open sessions keyed by the add-in's session ID; both the caller's Open/CloseSession and
        /// the timer callback read and change it.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExcelAddInSession> _sessions;
        private readonly IExcelAddInConnector _excelAddInConnector;
        private readonly ExcelClientSettings _settings;
        private readonly ITimer _pingTimer;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IExcelApiConnector _excelApiConnector;
        private readonly IRangeDataReader _rangeDataReader;

        /// <summary>
        /// 0 while idle, 1 while a polling pass runs; only touched through Interlocked.
        /// </summary>
        private long _isTimerRunning;

        /// <summary>
        /// Raised from the polling pass, on whatever thread raises Elapsed, for sessions ending as
        /// SelectionDone, Cancelled or Error; CloseSession does not raise it.
        /// </summary>
        public event EventHandler<ExcelAddInSessionEndedEventArgs> SessionEnded;

        internal ExcelAddInSessionManager(ExcelClientSettings settings, ITimer timer, IJsonSerializer jsonSerializer, IExcelApiConnector excelApiConnector, IExcelAddInConnector excelAddInConnector,
            IRangeDataReader rangeDataReader)
        {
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
            _pingTimer.Enabled = false;

            _sessions = new ConcurrentDictionary<string, ExcelAddInSession>();
            _rangeDataReader = rangeDataReader;
        }

        /// <summary>
        /// Creates a session based on the provided arguments.
        /// </summary>
        /// <param name="processId">The id of the process owning the window handle.</param>
        /// <param name="windowHwnd">A window hwnd. Can be null.</param>
        /// <param name="mode">The mode in which data will be read from Excel.</param>
        /// <returns>The ID of the session created.</returns>
        public string OpenSession(int processId, int? windowHwnd, ReadRangeMode mode)
        {
            // A null result throws; a session missing either wrapper returns null below and is
            // never registered, so no polling starts.
            var excelAddInSession = _excelAddInConnector.ConnectoToExcelAddIn(processId, windowHwnd);
            if (excelAddInSession == null)
            {
                throw new ExcelException("Could not connect to ExcelAddIn");
            }

            if (excelAddInSession.ExcelWrapper == null || excelAddInSession.ExcelAddIn == null)
            {
                return null;
            }

            IndicationRequest indicationRequest = new IndicationRequest
            {
                Mode = IndicationMode.Range,
                WorkbookFullName = excelAddInSession.ExcelWrapper.FullName,
                IndicationScope = null,
                IsDynamicSheet = false
            };

            var request = BuildRequest(indicationRequest);

            var response = excelAddInSession.ExcelAddIn.EnterSelectionMode(request);
            // The token's ID becomes the dictionary key and is sent back in every later
            // GetSelection and ExitSelectionMode request.
            SessionToken sessionToken = _jsonSerializer.Deserialize<SessionToken>(response?.Body);

            excelAddInSession.SessionId = sessionToken.SessionId;
            excelAddInSession.ReadRangeMode = mode;

            // A duplicate ID throws before the timer check, leaving the registered session in
            // place and this one unregistered.
            if (!_sessions.TryAdd(excelAddInSession.SessionId, excelAddInSession))
            {
                throw new ExcelException("A session with the same ID already exists");
            }

            CheckEnableTimer();

            if (_settings.ActivateWindowOnStartSession)
            {
                excelAddInSession.ExcelWrapper?.ActivateWindow();
            }

            return excelAddInSession.SessionId;
        }

        /// <summary>
        /// Closes a session having a key.
        /// </summary>
        /// <param name="sessionKey">The ID of the session to close.</param>
        public void CloseSession(string sessionKey)
        {
            ExcelAddInSession excelAddInSession;
            // Removing first lets the timer check stop polling when this was the last session; an
            // unknown key only rechecks the timer.
            _sessions.TryRemove(sessionKey, out excelAddInSession);
            CheckEnableTimer();

            if (excelAddInSession != null)
            {
                try
                {
                    excelAddInSession.ExcelAddIn.ExitSelectionMode(BuildRequest(sessionKey));

                    if (_settings.ActivateWindowOnCloseSession)
                    {
                        excelAddInSession.ExcelWrapper?.ActivateWindow();
                    }

                    excelAddInSession.ExcelAddIn?.Dispose();
                    excelAddInSession.ExcelWrapper?.Dispose();
                }
                catch (Exception e)
                {
                    // Failures are only traced; steps after the failing call, including the
                    // disposals, are skipped.
                    Trace.TraceError(e.ToString());
                }
            }
        }

        private void PingTimer_Elapsed(object sender, EventArgs e)
        {
            DoResultRoutine();
        }

        private void DoResultRoutine()
        {
            // Moves the flag from 0 to 1 atomically; if a pass already holds it, this tick returns
            // instead of polling the same sessions twice.
            if (Interlocked.CompareExchange(ref _isTimerRunning, 1, 0) == 1)
            {
                return;
            }

            try
            {
                // The timer stays off for the whole pass and the finally block re-enables it from
                // the session count, so ticks do not pile up during slow add-in calls.
                DisableTimer();

                // Keys is a snapshot, so removals during the loop do not break enumeration;
                // sessions added meanwhile wait for the next pass.
                foreach (var sessionKey in _sessions.Keys)
                {
                    var session = _sessions[sessionKey];

                    if (session.ExcelAddIn != null)
                    {
                        try
                        {
                            // A null response makes ProcessUserData throw, ending this session as
                            // Error below.
                            var response = session.ExcelAddIn.GetSelection(BuildRequest(session.SessionId));
                            var rangeSelectionResponse = _jsonSerializer.Deserialize<SelectionResponse>(response?.Body);
                            if (ProcessUserData(session, rangeSelectionResponse))
                            {
                                // User selected a range
                                try
                                {
                                    if (session.ReadRangeMode == ReadRangeMode.ReadHeaderAndData && _settings.MinimizeWindowAfterRead)
                                    {
                                        // Minimize window a little bit faster
                                        session.ExcelWrapper?.MinimizeWindow();
                                    }
                                    
                                    // Data and the workbook FullName are read before the finally
                                    // block disposes the wrappers.
                                    var rangeData = _rangeDataReader.ReadDataFromExcelAddInSessionResponse(_excelApiConnector, session, rangeSelectionResponse);
                                    var sessionEndedEventArgs = new ExcelAddInSessionEndedEventArgs
                                    {
                                        ProcessId = session.ProcessId,
                                        WindowHwnd = session.WindowHwnd,
                                        SessionId = session.SessionId,
                                        Result = ExcelAddInSessionResult.SelectionDone,
                                        RangeData = rangeData,
                                        SelectedAddress = new SelectedExcelAddress
                                        {
                                            SheetName = rangeSelectionResponse.Sheet,
                                            LocalAddress = rangeSelectionResponse.Address,
                                            FilePath = session.ExcelWrapper.FullName,
                                        }
                                    };

                                    SessionEnded?.Invoke(this, sessionEndedEventArgs);
                                }
                                finally
                                {
                                    // Runs even if reading or a handler throws; that exception
                                    // then reaches the catches below.
                                    RemoveAndDisposeSession(session);
                                }
                            }
                            else if (rangeSelectionResponse.Status == SelectionStatus.Cancel)
                            {
                                RemoveAndDisposeSession(session);
                                var addInSessionCancelledEventArgs = new ExcelAddInSessionEndedEventArgs
                                {
                                    SessionId = session.SessionId,
                                    Result = ExcelAddInSessionResult.Cancelled,
                                };

                                SessionEnded?.Invoke(this, addInSessionCancelledEventArgs);
                            }
                        }
                        catch (Exception ex) when ((ex as COMException ?? ex.InnerException as COMException)?.HResult == RpcServerCallRetryLater && _sessions.ContainsKey(sessionKey))
                        {
                            // The COM server is busy; the session stays open for the next tick.
                        }
                        catch (Exception ex)
                        {
                            // Catches every failure the filter above lets through, including a
                            // busy COM error whose session was already removed, such as by the
                            // finally block after a Ready read.
                            Trace.TraceError($"{nameof(ExcelAddInSessionManager)} - DoResultRoutine GetSelection exception for session {sessionKey}. Exception: {ex}");
                            RemoveAndDisposeSession(session);
                            var errorCloseSessionEventArgs = new ExcelAddInSessionEndedEventArgs
                            {
                                SessionId = session.SessionId,
                                Result = ExcelAddInSessionResult.Error,
                            };

                            SessionEnded?.Invoke(this, errorCloseSessionEventArgs);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the indexer throws for a key removed after the snapshot; the rest
                // of this pass is skipped and remaining sessions are polled next tick.
                Trace.TraceError($"{nameof(ExcelAddInSessionManager)} - DoResultRoutine exception: {ex}");
            }
            finally
            {
                // The flag is cleared last, after the timer is re-enabled only if sessions remain,
                // so a new pass can start on the next tick.
                CheckEnableTimer();
                Interlocked.Exchange(ref _isTimerRunning, 0);
            }
        }

        /// <summary>
        /// Returns true only for Ready; NotReady, Cancel and unknown statuses give false and leave
        /// the session registered. Null throws, which the caller ends as Error.
        /// </summary>
        private bool ProcessUserData(ExcelAddInSession session, SelectionResponse selectionResponse)
        {
            if (selectionResponse == null)
            {
                throw new ArgumentNullException(nameof(selectionResponse));
            }

            try
            {
                switch (selectionResponse.Status)
                {
                    case SelectionStatus.NotReady:
                        // Do nothing, try again next time timer triggers
                        break;
                    case SelectionStatus.Ready:
                        return true;
                    case SelectionStatus.Cancel:
                        Trace.TraceInformation($"{nameof(ExcelAddInSessionManager)} - User canceled request for session " + session.SessionId);
                        break;
                    default:
                        Trace.TraceError($"{nameof(ExcelAddInSessionManager)} - invalid response for session " + session.SessionId);
                        break;
                }
            }
            catch (ExcelExpressionWrongSessionException)
            {
                Trace.TraceInformation($"{nameof(ExcelAddInSessionManager)} - Wrong session id: " + session.SessionId);
                throw;
            }
            catch (ExcelExpressionToolException ex)
            {
                // A busy COM inner exception is treated like NotReady, another COM inner exception
                // is rethrown, and a non-COM one falls through to false.
                COMException comException = ex?.InnerException as COMException;
                if (comException != null)
                {
                    if (comException.HResult == RpcServerCallRetryLater)
                    {
                        return false;
                    }
                    throw;
                }
            }

            return false;
        }

        private void DisableTimer()
        {
            _pingTimer.Enabled = false;
        }

        private void RemoveAndDisposeSession(ExcelAddInSession session)
        {
            ExcelAddInSession value;
            // TryRemove tolerates a session already removed, so this can follow any earlier
            // removal.
            _sessions.TryRemove(session.SessionId, out value);
            session.ExcelAddIn?.Dispose();
            session.ExcelWrapper?.Dispose();
        }

        private void CheckEnableTimer()
        {
            _pingTimer.Enabled = _sessions.Count != 0;
        }

        /// <summary>
        /// The context becomes a JSON string in Body, then the whole Request is serialized, so the
        /// body travels as escaped JSON inside the outer JSON.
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
        /// A string argument binds here rather than the generic overload, since C# prefers the
        /// non-generic exact match; the Request has SessionId and no Body.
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

        #region Dispose

        public void Dispose()
        {
            _pingTimer?.Dispose();
        }

        #endregion
    }
}
