/*
 * Implements IdentityModel's IBrowser by opening the authorization URL in a real browser tab
 * through the UI automation driver. It then waits on a TaskCompletionSource that HandleCallback
 * completes when the app receives the callback URI, not on the tab itself. A tab from an earlier
 * call is reused if it is still valid and not blocked by a dialog; otherwise the default system
 * browser is opened. TryClose and TryRedirect act on that remembered tab once login or logout
 * finishes. Each new InvokeAsync cancels any wait still pending, so only the latest call can
 * receive a callback.
 */
using IdentityModel.OidcClient.Browser;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Activities;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.Services.Auth;

internal class OidcBrowser : IBrowser
{
    private readonly IDriverBrowserService _driverBrowserService;
    private readonly IDriverAsyncService _driverAsyncService;

    // This is the task that will be completed when the browser is invoked with the oidc callback request
    private TaskCompletionSource<BrowserResult> _openBrowserTcs;
    /// <summary>
    /// Node of the tab opened or navigated by the last InvokeAsync. It is null before first use and
    /// after a successful TryClose.
    /// </summary>
    private IUiNodeX _openedTab;
    private readonly ITaggedLogger _logger;
    /// <summary>
    /// Static, so the count is shared by all instances; it only labels performance log entries.
    /// </summary>
    private static int s_invokeCount;

    public OidcBrowser(IDriverBrowserService driverBrowserService, IDriverAsyncService driverAsyncService, ITaggedLoggerFactory loggerFactory)
    {
        _driverBrowserService = driverBrowserService;
        _driverAsyncService = driverAsyncService;
        _logger = loggerFactory.Create<OidcBrowser>();
    }
    
    public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken token)
    {
        var log = _logger.GetPerformanceLogger($"{nameof(InvokeAsync)}:{Interlocked.Increment(ref s_invokeCount)})");
        // Cancelling the previous source makes an earlier InvokeAsync still waiting fall into its
        // cancellation catch and return the Timeout result.
        _openBrowserTcs?.TrySetCanceled();
        _openBrowserTcs = new TaskCompletionSource<BrowserResult>();
        // The task is kept locally because HandleCallback sets the field to null right after
        // completing it.
        var openBrowserCallbackTask = _openBrowserTcs.Task;
        try
        {
            if (_openedTab != null && await _driverAsyncService.IsValidAsync(_openedTab) && !_driverBrowserService.IsBrowserBlockedByDialog(_openedTab))
            {
                log.Verbose?.Write("Trying to open in previous tab...");
                _openedTab = await _driverBrowserService.GoToUrlSameTabAsync(_openedTab, options.StartUrl, TimeoutToken.FromCancellationToken(token));
            }
            else
            {
                log.Verbose?.Write("Opening default browser...");
                _openedTab = await _driverBrowserService.OpenBrowserAsync(new OpenBrowserRequest
                {
                    BrowserType = DefaultSystemBrowser.BrowserType,
                    Url = options.StartUrl
                }, token);
            }

            log.Verbose?.Write("Tab opened. Waiting for callback...");
            // wait here for the browser to be invoked with the oidc callback request
            var response = await openBrowserCallbackTask.WaitAsync(token);
            log.Verbose?.Write("Callback received");
            
            return response; // return the callback response
        }
        catch (TaskCanceledException)
        {
            log.Verbose?.Write("Login cancelled");
            // Cancellation is reported as a Timeout result rather than thrown, so the login flow
            // receives an ordinary error.
            return new BrowserResult
            {
                Error = "Login cancelled while waiting for oidc callback",
                ResultType = BrowserResultType.Timeout
            };
        }
    }

    // Invoked from the OidcService when the app is invoked with oidc callback request
    public void HandleCallback(string response)
    {
        // Callbacks that arrive while no login is waiting, or that carry a blank response, are
        // dropped.
        if (_openBrowserTcs == null || string.IsNullOrWhiteSpace(response))
            return;

        _openBrowserTcs.SetResult(new BrowserResult
        {
            Response = response,
            ResultType = BrowserResultType.Success
        });
        // Clearing the field makes a repeated callback for the same login hit the null check above
        // instead of calling SetResult on an already completed source.
        _openBrowserTcs = null;
    }

    // we don't close the tab if the app was invoked for the callback, 
    // but the identity provider is overriding the browser with the navigation to our callback url
    public async Task<bool> TryClose(CancellationToken token)
    {
        // Returns false if there is no remembered tab or the driver no longer considers it valid.
        // After a successful close the tab is forgotten, so the next InvokeAsync opens a new
        // browser.
        if (_openedTab == null || !await _driverAsyncService.IsValidAsync(_openedTab))
            return false;

        _logger.Verbose?.Write("Closing tab");
        await _driverBrowserService.CloseTabAsync(_openedTab, token);
        _openedTab = null;
        return true;
    }

    public async Task<bool> TryRedirect(string redirectUrl, CancellationToken token)
    {
        if (_openedTab == null || string.IsNullOrWhiteSpace(redirectUrl) || !await _driverAsyncService.IsValidAsync(_openedTab))
            return false;

        _logger.Verbose?.Write($"Redirecting to {redirectUrl}");
        // Success means the driver returned a node. The remembered tab reference is not replaced
        // with that node.
        return await _driverBrowserService.GoToUrlSameTabAsync(_openedTab, redirectUrl, TimeoutToken.FromCancellationToken(token)) != null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        // Disposal only cancels a pending wait, so a blocked InvokeAsync returns its cancelled
        // result; any open tab is left as it is.
        _openBrowserTcs?.TrySetCanceled();
    }
}
