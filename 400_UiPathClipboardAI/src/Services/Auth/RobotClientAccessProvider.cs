/*
 * Supplies an access token and user info obtained from the locally installed robot client,
 * returning them only when the token's issuer contains ".uipath.com". Token data is kept in memory
 * and refreshed under a semaphore, so one caller fetches at a time. A failure starts a five-minute
 * back-off during which calls return null. Activating the Assistant or Studio window ends the
 * back-off and makes the next call fetch from the client. Some exception types mark the robot as
 * not installed, which stops attempts until one of those windows is activated again.
 */
using System.ComponentModel;
using System.Diagnostics;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services.Auth;

internal class RobotClientAccessProvider : IRobotClientAccessProvider, IActiveWindowListener
{
    private readonly IExternalPackagesService _externalPackagesService;
    private readonly SemaphoreSlim _refreshSemaphoreSlim;
    private readonly Lazy<ITelemetryService> _telemetryService;
    private IRobotClientWrapper _robotClient;
    private bool _isRobotInstalled;
    private bool _assistantWindowActivated;
    /// <summary>
    /// Runs only after a failed fetch. While it shows less than five minutes, calls return null
    /// without trying the client.
    /// </summary>
    private Stopwatch _timeoutStopwatch;
    private JwtTokenData _tokenData;

    internal Func<DateTime> DateTimeNow { get; set; } = () => DateTime.UtcNow;

    public RobotClientAccessProvider(IExternalPackagesService externalPackagesService, Lazy<ITelemetryService> telemetryService)
    {
        _externalPackagesService = externalPackagesService;
        _telemetryService = telemetryService;
        _isRobotInstalled = true;
        _refreshSemaphoreSlim = new SemaphoreSlim(1, 1);
    }

    public async Task<TokenWithExpiration> GetAccessTokenAsync(bool forceRefresh, CancellationToken token)
    {
        var tokenData = await RefreshIfRequiredAsync(forceRefresh, token);
        return GetTokenDataIfValid(tokenData)?.Token;
    }

    public async Task<UserInfo> GetUserInfoAsync(bool forceRefresh, CancellationToken token)
    {
        var tokenData = await RefreshIfRequiredAsync(forceRefresh, token);
        return GetTokenDataIfValid(tokenData)?.UserInfo;
    }

    private static JwtTokenData GetTokenDataIfValid(JwtTokenData token) =>
        token?.Token?.Issuer?.Contains(".uipath.com") == true ? token : null;

    public void Activated(string processName, IntPtr hwnd)
    {
        if (!_externalPackagesService.IsRobotClientAvailable)
            return;

        if (!"uipath.assistant.exe".Equals(processName, StringComparison.OrdinalIgnoreCase) &&
            !"uipath.studio.exe".Equals(processName, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // the app is invoked UiPath.Assistant.exe or UiPath.Studio.exe - we should try to refresh the token
        // when the assitant is invoked for existing robot, or let it fail when the robot != installed

        if (!_isRobotInstalled)
        {
            _isRobotInstalled = true;
        }

        _assistantWindowActivated = true;
        ResetTimeout();
    }

    /// <summary>
    /// True, meaning calls may proceed, when no stopwatch is running or at least five minutes have
    /// passed. A null stopwatch makes the comparison false, so the negation gives true.
    /// </summary>
    private bool IsTimedOut => !(_timeoutStopwatch?.Elapsed < TimeSpan.FromMinutes(5));

    private void ResetTimeout()
    {
        _timeoutStopwatch = null;
    }

    private async Task<JwtTokenData> RefreshIfRequiredAsync(bool forceRefresh, CancellationToken token)
    {
        if (!_isRobotInstalled || !IsTimedOut)
            return null;

        ResetTimeout();

        var currentToken = _tokenData;

        // we don't care about synchronizing currentToken retrieval since if it is an old or null one, it will be updated
        if (!forceRefresh && !currentToken.IsRefreshRequired(DateTimeNow()) && !_assistantWindowActivated)
            return currentToken;

        try
        {
            await _refreshSemaphoreSlim.WaitAsync(token);
        }
        catch (OperationCanceledException e)
        {
            // the token has been cancelled while trying to refresh
            e.Trace(TraceEventType.Error);
            return _tokenData;
        }

        try
        {
            var isRefreshRequired = _tokenData.IsRefreshRequired(DateTimeNow());
            // refresh was made by another thread since our call
            if (!isRefreshRequired && currentToken != _tokenData || !IsTimedOut)
                return _tokenData;

            _tokenData = await GetJwtTokenDataInternal(forceRefresh || isRefreshRequired, token);
            return _tokenData;
        }
        catch (Exception e)
        {
            // Starting the stopwatch begins the five-minute back-off, and the cached token is
            // dropped.
            _timeoutStopwatch = Stopwatch.StartNew();
            _tokenData = null;
            // Only a plain Exception (not a subclass) or a Win32Exception marks the robot as not
            // installed. Other failures only trigger the back-off.
            if (e.GetType() == typeof(Exception) || e is Win32Exception)
            {
                _isRobotInstalled = false;
            }

            if (e is RobotAccessTokenTimeoutException)
                _telemetryService.Value.SendException(e);
            else
                e.Trace(TraceEventType.Error);
            
            return null;
        }
        finally
        {
            _refreshSemaphoreSlim.Release();
            // The activation flag is cleared even after a failure, so each window activation
            // forces at most one fetch.
            _assistantWindowActivated = false;
        }
    }

    private async Task<JwtTokenData> GetJwtTokenDataInternal(bool refresh, CancellationToken token)
    {
        var client = GetClient();
        if (client == null)
            return null;

        var jwtToken = await client.GetAccessTokenAsync(refresh, token);
        return jwtToken == null ? null : JwtTokenData.Create(jwtToken);
    }

    private IRobotClientWrapper GetClient()
    {
        if (!_isRobotInstalled)
            return null;

        // Availability is checked again on every call, so a client that has become unavailable
        // marks the robot as not installed.
        _isRobotInstalled = _externalPackagesService.IsRobotClientAvailable;

        if (_isRobotInstalled && _robotClient == null)
        {
            _robotClient = RobotClientWrapper.Create();
        }

        return _robotClient;
    }
}
