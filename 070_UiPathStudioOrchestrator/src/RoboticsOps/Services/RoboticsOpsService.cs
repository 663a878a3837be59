/*
 * Fetches the governance policy for the current robot license type, product profile and tenant
 * from a robotics-ops endpoint derived from the Orchestrator server URL, and caches the raw JSON
 * text. PolicyContent loads lazily under a lock, blocking on the async fetch, and returns null
 * when no user is logged in. ClearPolicyContent drops the cache so the next read fetches again.
 * Each fetch resets IsMarkedForCleanup and ValidResponse and then sets them to describe the
 * outcome. A failed fetch returns null, and since null means "not loaded", the next read retries.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using UiPath.RestAPI;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Orchestrator.RoboticsOps.Services
{
    public class RoboticsOpsService : IRoboticsOpsService
    {
        private const string RoboticsOpsSourceName = "Modern Governance";
        private readonly object _lock = new object();
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IStudioOperations _robotProxy;
        private readonly IProfile _profile;
        private readonly IRestApi _restApi;
        private readonly IUserOperationsService _userOperationsService;
        /// <summary>
        /// The timeout only stops the waiting. The request task itself is not cancelled.
        /// </summary>
        private static readonly int TimeoutInMiliseconds = 10000;

        /// <summary>
        /// Null when not yet fetched, after ClearPolicyContent, or after a fetch that returned
        /// nothing usable.
        /// </summary>
        private string _policyContent;

        public RoboticsOpsService(
            IConnectionSettingsService connectionSettingsService,
            IStudioOperations robotProxy,
            IProfile profile,
            IRestApi restApi,
            IUserOperationsService userOperationsService)
        {
            _connectionSettingsService = connectionSettingsService;
            _robotProxy = robotProxy;
            _profile = profile;
            _restApi = restApi;
            _userOperationsService = userOperationsService;
        }
        
        public string Source => RoboticsOpsSourceName;

        public void ClearPolicyContent()
        {
            lock (_lock)
            {
                _policyContent = null;
            }
        }

        public string PolicyContent
        {
            get
            {
                lock (_lock)
                {
                    // Checked before the cache, so a logged-out user gets null even when a policy
                    // is cached.
                    if (!_userOperationsService.HasLoggedInUser())
                    {
                        return null;
                    }

                    if (_policyContent == null)
                    {
                        // Blocks the calling thread until the fetch finishes, while holding the
                        // lock, so concurrent readers wait. GetPolicyAsync catches its own
                        // exceptions, so this yields null rather than throwing.
                        _policyContent = GetPolicyAsync().Result;
                    }

                    return _policyContent;
                }
            }
        }

        public bool CanApplyRoboticsOpsGovernance => CanApplyRoboticsGovernance();

        public bool IsMarkedForCleanup { get; private set; }

        public bool ValidResponse { get; private set; }

        private bool CanApplyRoboticsGovernance()
        {
            var canApply = _userOperationsService.HasLoggedInUser();
            Trace.TraceInformation($"{nameof(RoboticsOpsService)}.{nameof(CanApplyRoboticsGovernance)} result:{canApply}");
            return canApply;
        }

        private async Task<string> GetPolicyAsync()
        {
            try
            {
                // Reset first so that both flags describe only this fetch. They stay false on a
                // timeout, an exception or missing settings.
                IsMarkedForCleanup = false;
                ValidResponse = false;

                // Null settings, or settings with no data, skip the request and end with null and
                // both flags false.
                var connectionSettings = await _connectionSettingsService.RefreshAsync();

                if (connectionSettings != null && connectionSettings.HasData)
                {
                    var roboticsOpsConnectionSettings = BuildOnlineServicesSettings(connectionSettings);
                    // The organization name and ID are sent as headers on the shared REST client
                    // before the request.
                    _restApi.AddHeader("X-UiPath-Internal-AccountName", roboticsOpsConnectionSettings.Organization);
                    _restApi.AddHeader("X-UiPath-Internal-AccountId", roboticsOpsConnectionSettings.OrganizationId);
                    var robot = await GetLicensedRobot();
                    var product = _profile.ProfileKey;

                    // For example, a robot type named R, profile key P and tenant ID T give
                    // "api/Policy/license/R/product/P/tenant/T", relative to the robotics-ops
                    // server URL.
                    string roboticsOpsEndpoint = $"api/Policy/license/{robot}/product/{product}/tenant/{roboticsOpsConnectionSettings.TenantId}";

                    var getPolicyTask = _restApi.ExecuteGetRequestAsync(roboticsOpsConnectionSettings, roboticsOpsEndpoint);

                    var timeoutTask = Task.Delay(TimeoutInMiliseconds);

                    // Races the request against a 10-second delay. WhenAny completes with
                    // whichever task finishes first.
                    if (await Task.WhenAny(getPolicyTask, timeoutTask) == getPolicyTask)
                    {
                        // The task has already completed, so Result does not block. A faulted
                        // request throws here, and the outer catch handles it.
                        IRestResponse response = getPolicyTask.Result;
                        // Success needs status 200 and a body that starts with '{' after leading
                        // whitespace.
                        if (response.StatusCode.Equals(HttpStatusCode.OK) && IsContentValid(response.Content))
                        {
                            ValidResponse = true;
                            return response.Content;
                        }

                        // Any other status below 500 marks the policy for cleanup. For example,
                        // 204 gives cleanup true and valid true, 404 or a 200 with a non-JSON body
                        // gives cleanup true and valid false, and 503 leaves both false.
                        if ((int)response.StatusCode < 500)
                        {
                            IsMarkedForCleanup = true;
                            ValidResponse = response.StatusCode.Equals(HttpStatusCode.NoContent);
                        }

                        // Every unsuccessful completed response is logged with its status and
                        // body.
                        Trace.TraceInformation($"{nameof(RoboticsOpsService)}.{nameof(GetPolicyAsync)} Error: Status code:{response.StatusCode}; Content: {response.Content}");
                    }
                    else
                    {
                        Trace.TraceInformation(
                            $"{nameof(RoboticsOpsService)}.{nameof(GetPolicyAsync)} Error: Response timeout");
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(RoboticsOpsService) + "." + nameof(GetPolicyAsync));
            }

            return null;
        }

        private static IOnlineServicesConnectionSettings BuildOnlineServicesSettings(IOnlineServicesConnectionSettings connectionSettings)
        {
            // For example, "base/org/tenant/" loses its trailing slash and last segment, giving
            // "base/org", and then becomes "base/org/roboticsops_/".
            var serverUrl = RemoveTenantNameFromUrl(connectionSettings.ServerUrl) + "/roboticsops_";
            var finalUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
            return new OnlineServicesConnectionSettings
            {
                ServerUrl = finalUrl,
                BearerToken = connectionSettings.BearerToken,
                OrganizationId = connectionSettings.OrganizationId,
                Organization = connectionSettings.Organization,
                TenantId = connectionSettings.TenantId,
                Tenant = connectionSettings.Tenant
            };
        }

        /// <summary>
        /// A URL with no '/' gives -1 from LastIndexOf, so Substring throws. GetPolicyAsync catches
        /// and logs that.
        /// </summary>
        private static string RemoveTenantNameFromUrl(string url)
        {
            url = url.RemoveTrailingSlash();
            var lastIndex = url.LastIndexOf("/");
            return url.Substring(0, lastIndex);
        }

        private async Task<string> GetLicensedRobot()
        {
            var robotInfo = await _robotProxy.GetRobotInfo(new ClientProcessMessage());

            // The name of the RobotType member is used as the license segment of the path. A null
            // RobotType throws, which GetPolicyAsync catches.
            return Enum.GetName(typeof(RobotType), robotInfo.RobotType.Value);
        }
        
        /// <summary>
        /// Only bodies that start with '{' after leading whitespace count as valid, so empty
        /// bodies, arrays and plain text are rejected.
        /// </summary>
        private static bool IsContentValid(string content)
            => !string.IsNullOrEmpty(content) && content.TrimStart().StartsWith("{");
    }
}
