/*
 * Decides whether the current account's user may start a Test Manager session under user-based
 * licensing. StartUserSessionAsync takes the account from the operation context and looks up the
 * account's licensing status through the shared platform cache, supplying the license resource
 * manager call as the source. Only when that status is enabled does it open a session with the
 * license accountant and inspect the returned token. EndUserSessionAsync closes a session with the
 * accountant. Neither method throws for a missing account or a client failure: both log, and the
 * start method returns false.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseAccountant;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseResourceManager;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.Services;

public partial class LicensingService : ILicensingService
{
    /// <summary>
    /// Product code sent to the license accountant; the session counts as licensed only if the
    /// returned token contains Test Manager.
    /// </summary>
    private const string TestManagerUserLicenseCode = "TMU";

    private readonly ILicenseResourceManagerClient _lrmClient;
    private readonly ILicenseAccountantClient _laClient;
    private readonly IPlatformCache _platformCache;
    private readonly ILogger<LicensingService> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public LicensingService(
        ILicenseResourceManagerClient lrmClient,
        ILicenseAccountantClient laClient,
        IPlatformCache platformCache, ILogger<LicensingService> logger,
        IOperationContextAccessor operationContextAccessor)
    {
        _lrmClient = lrmClient ?? throw new ArgumentNullException(nameof(lrmClient));
        _laClient = laClient ?? throw new ArgumentNullException(nameof(laClient));
        _platformCache = platformCache ?? throw new ArgumentNullException(nameof(platformCache));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    /// <summary>
    /// The key is public so other code can build the same key, and changing its format leaves
    /// entries cached under the old key unreachable.
    /// </summary>
    public static string UserLicenseStatusKey(Guid accountId) => $"Account_{accountId}_UserLicenseStatus";

    public async Task<bool> StartUserSessionAsync(Guid sessionId)
    {
        var operationContext = _operationContextAccessor.OperationContext;
        // Without an account the user is reported as unlicensed rather than throwing.
        if(operationContext.AccountKey == null)
        {
            _logger.LogWarning("Cannot check user license, there's no AccountKey in context");
            return false;
        }

        var accountId = operationContext.AccountKey!.Value;
        // The lambda defers the license resource manager call, so the cache can supply the status
        // instead of a network request.
        var licensingStatus = await _platformCache.GetValueAsync(
            UserLicenseStatusKey(accountId),
            () => _lrmClient.GetUserLicensingStatusAsync(accountId));
        var hasLicense = false;

        // "is true" treats a null status or a null Enabled value like a disabled one, so those
        // accounts fall into the else branch and count as licensed.
        if (licensingStatus?.Enabled is true)
        {
            UserLicenseResponseDto userLicense;
            try
            {
                userLicense = await _laClient.StartUserSessionAsync(accountId, sessionId, new []{TestManagerUserLicenseCode});
            }
            catch (HttpClientApiException exc)
            {
                _logger.LogError(exc,
                    $"Failed starting user licensing session for {accountId} and {sessionId} with http status code {exc.StatusCode}");
                // Any failure to start the session, HTTP or otherwise, is logged and reported as
                // no license instead of propagating.
                return false;
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, $"Failed starting user licensing session for {accountId} and {sessionId}");
                return false;
            }

            // A successful call is not enough: the answer depends on whether the returned token
            // includes Test Manager.
            hasLicense = LicenseTokenContainsTestManager(userLicense.LicenseToken);
        }
        else
        {
            _logger.LogInformation(
                $"User-based licensing is not enabled for account ${accountId}. All users of this account will be considered licensed.");
            // With user-based licensing off, every user of the account counts as licensed and the
            // license accountant is never contacted.
            hasLicense = true;
        }

        return hasLicense;
    }

    public async Task EndUserSessionAsync(Guid sessionId)
    {
        // An unset session id is rejected before the context is read, since there is no session to
        // end.
        if (sessionId == default)
        {
            _logger.LogWarning("Cannot end user session, invalid session id");
            return;
        }
        var operationContext = _operationContextAccessor.OperationContext;
        if(operationContext.AccountKey == null)
        {
            _logger.LogWarning("Cannot end user session, there's no AccountKey in context");
            return;
        }
        var accountId = operationContext.AccountKey!.Value;

        // Failures are logged and swallowed, so ending a session never fails the caller; HTTP
        // errors are logged as errors, other exceptions only as warnings.
        try
        {
            await _laClient.EndUserSessionAsync(accountId, sessionId);
        }
        catch (HttpClientApiException exc)
        {
            _logger.LogError(exc,
                $"Failed ending user licensing session for {accountId} and {sessionId} with http status code {exc.StatusCode}");
        }
        catch (Exception exc)
        {
            _logger.LogWarning(exc, $"Failed ending user licensing session for {accountId} and {sessionId}");
        }
    }

}
