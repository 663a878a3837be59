/*
 * Polls external expression tools once a second until each registered session produces a result.
 * RegisterSession validates a session, stores it by id and turns the timer on. Each tick turns the
 * timer off and lets only one pass run at a time. The pass calls GetSelection on each session's
 * tool and maps the returned status to one of three outcomes: keep waiting, deliver the value
 * through SetExpressionCallback, or quit the tool and drop the session. After a pass the timer is
 * re-enabled only if sessions remain, so polling stops by itself once the dictionary is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Wrappers;
using ITimer = UiPath.Studio.Plugin.Workflow.Wrappers.ITimer;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services {
  public sealed class ExternalToolLifecycleManager : IExternalToolLifecycleManager, IDisposable {
    private const Int32 PingTimeInterval = 1000; //ms
    /// <summary>
    /// Keys of the dictionary returned by GetSelection; ResponseStatusKey must be present or the
    /// session is dropped.
    /// </summary>
    public const string SessionIdKey = "SessionId";
    public const string ResponseStatusKey = "ResponseStatus";
    public const string ResponseValueKey = "ResponseValue";
    public const string ResponseValueTypeKey = "ResponseValueType";
    public const string ResponseHResult = "HResult";

    private const string ResponseReady = "Ready";
    private const string ResponseNotReady = "NotReady";
    /// <summary>
    /// Canceled the request
    /// </summary>
    private const string ResponseCancel = "Cancel";
    /// <summary>
    /// SessionId is not found in the external tool session
    /// </summary>
    private const string ResponseWrongSession = "WrongSession";
    /// <summary>
    /// External tool return a error response
    /// </summary>
    private const string ResponseError = "Error";

    public const string IsAbsoluteKey = "IsAbsolute";

    //Returned by the external tool when it is busy and the request should be retried later
    private const int HResultRetryLater = unchecked((int)0x8001010A);

    private readonly ConcurrentDictionary<string, ExternalToolSession> _sessions;
    /// <summary>
    /// A 0/1 flag set through Interlocked, so a pass that finds it already 1 returns without
    /// polling.
    /// </summary>
    private long _isTimerRunning;
    private readonly ITimer _pingTimer;

    public ExternalToolLifecycleManager ( ITimerFactory timerFactory ) {
      if ( timerFactory == null )
        throw new ArgumentNullException(nameof(timerFactory));

      // The timer starts disabled and is switched on only while sessions exist.
      _pingTimer = timerFactory.Create(new TimerSettings {
        Interval = PingTimeInterval
      });
      _pingTimer.Elapsed += PingTimer_Elapsed;
      _pingTimer.Enabled = false;

      _sessions = new ConcurrentDictionary<string, ExternalToolSession>();
    }

    public void Dispose () {
      _pingTimer?.Dispose();
    }

    public void RegisterSession ( ExternalToolSession session ) {
      if ( session == null )
        throw new ArgumentNullException(nameof(session));

      if ( String.IsNullOrEmpty(session.SessionId) )
        throw new ArgumentException("Missing session key");

      if ( session.Tool == null )
        throw new ArgumentException("Missing tool reference");

      // A duplicate id throws, and the session already stored under that id stays registered.
      if ( !_sessions.TryAdd(session.SessionId, session) ) {
        //Should not happen
        throw new RecoverableException("A session with the same ID already exists");
      }

      //Should not be necessary, we unregister after each paste, but just to be sure
      CheckEnableTimer();
    }

    private void PingTimer_Elapsed ( object sender, EventArgs e ) {
      DoResultRoutine();
    }

    private void DoResultRoutine () {
      try {
        //Disable in case the SetExpressionCallback would block. It will de enabled when this routine is finished.
        DisableTimer();

        if ( Interlocked.CompareExchange(ref _isTimerRunning, 1, 0) == 1 )
          return;

        // Keys returns a copy, so sessions removed inside the loop do not disturb the enumeration.
        foreach ( var key in _sessions.Keys ) {
          var session = _sessions[key];
          if ( session.Tool != null ) { //If for some reason timer fires after the initialization
            try {
              var userData = session.Tool.GetSelection(session.SessionId);
              ProcessUserData(session, userData);
            } catch ( Exception exception ) {
              ExceptionMethods.Trace(exception, null);

              session.Tool.Quit();
              RemoveAndDisposeSession(session);
            }
          }
        }
      } catch ( Exception exception ) {
        ExceptionMethods.Trace(exception, null);
      } finally {
        // Runs even after an early return or an exception, so polling resumes whenever any session
        // is left.
        CheckEnableTimer();
        Interlocked.Exchange(ref _isTimerRunning, 0);
      }
    }

    private void ProcessUserData ( ExternalToolSession session, Dictionary<String, String> userData ) {
      if ( !userData.ContainsKey(ResponseStatusKey) ) {
        //Should not happen
        Trace.TraceError("ExternalToolLifecycleManager - invalid userData");
        session.Tool?.Quit();
        RemoveAndDisposeSession(session);
        return;
      }

      var responseStatus = userData[ResponseStatusKey];

      bool shouldRemoveSession = false;
      bool quitTool = false;
      // WrongSession removes without calling Quit; Ready delivers the value; Error quits unless
      // the HResult means retry later; NotReady keeps the session; any other status quits and
      // removes.
      switch ( responseStatus ) {
        case ResponseWrongSession:
          shouldRemoveSession = true;
          break;
        case ResponseReady:
          Trace.TraceInformation("ExternalToolLifecycleManager - result " + userData[ResponseValueKey]);
          var expressionType = TryGetExpressionTypeFromUserData(userData);
          // Only the key's presence counts; its value is ignored.
          var isAbsolute = userData.ContainsKey(IsAbsoluteKey); // Slightly different logic than the rest of the userData properties
          session.SetExpressionCallback(userData[ResponseValueKey], expressionType, isAbsolute);
          quitTool = true;
          shouldRemoveSession = true;
          break;
        case ResponseError:
          if ( userData.ContainsKey(ResponseHResult) ) {
            Trace.TraceError("HResult: " + userData[ResponseHResult]);
            Trace.TraceError("ExternalToolLifecycleManager - User data error: " + userData[ResponseValueKey]);
            // The tool must send the HResult as a signed decimal string, the form int.ToString
            // produces, or the match fails and the session is closed.
            if ( userData[ResponseHResult] == HResultRetryLater.ToString() ) {
              // Retry later should only be Local Service "busy" sentinel value
              return;
            }
          }
          quitTool = true;
          shouldRemoveSession = true;
          Trace.TraceError("ExternalToolLifecycleManager - User data error: " + userData[ResponseValueKey]);
          break;
        case ResponseCancel:
          Trace.TraceInformation("ExternalToolLifecycleManager - User canceled request");
          quitTool = true;
          shouldRemoveSession = true;
          break;
        //Client is not ready yet. This will cause the engine to continue the timer
        case ResponseNotReady:
          break;
        default:
          Trace.TraceError("ExternalToolLifecycleManager - invalid resposne");
          quitTool = true;
          shouldRemoveSession = true;
          break;
      }
      if ( quitTool ) {
        session.Tool?.Quit();
      }

      if ( shouldRemoveSession ) {
        RemoveAndDisposeSession(session);
      }
    }

    private void RemoveAndDisposeSession ( ExternalToolSession session ) {
      ExternalToolSession s;
      // The result of TryRemove is ignored, and the tool is disposed either way.
      _sessions.TryRemove(session.SessionId, out s);
      session.Tool?.Dispose();
    }

    private void CheckEnableTimer () {
      _pingTimer.Enabled = _sessions.Count != 0;
    }

    private void DisableTimer () {
      _pingTimer.Enabled = false;
    }

    /// <summary>
    /// The type name is resolved with Type.GetType. A missing key or an unresolvable name gives
    /// null, and any exception is traced and also gives null, so the callback can receive a null
    /// type.
    /// </summary>
    private static Type TryGetExpressionTypeFromUserData ( Dictionary<String, String> userData ) {
      try {
        return userData.ContainsKey(ResponseValueTypeKey) ? Type.GetType(userData[ResponseValueTypeKey]) : null;
      } catch ( Exception e ) {
        ExceptionMethods.Trace(e, null);
      }

      return null;
    }
  }

  /// <summary>
  /// Per-request state. SessionId is the dictionary key and the id passed to GetSelection; Tool is
  /// polled, quit and disposed by the manager; SetExpressionCallback receives the value, the
  /// optional type and the absolute flag.
  /// </summary>
  public class ExternalToolSession {
    public String SessionId { get; set; }
    public Dictionary<string, string> SessionData { get; set; }
    public ExternalExpressionTool Tool { get; set; }
    public Action<string, Type, bool> SetExpressionCallback { get; set; }
    public ExternalToolSession () {
      SessionData = new Dictionary<string, string>();
    }
  }
}
