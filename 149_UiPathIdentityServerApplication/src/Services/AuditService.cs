/*
 * Records local, external and AD login attempts as UserLoginAttempt rows and returns them in
 * pages. Every row is built by CreateUserLoginAttemptAsync, which adds the client IP, parsed
 * browser info and, for a known user, the user's partition and tenant name. When enabled, it also
 * adds a reverse-DNS host name, cached per IP for one day. The HTTP context is taken from the
 * accessor at call time, falling back to the one captured at construction. On reading, AD attempts
 * are reclassified from the user's creation time; these changes are not written back.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UAParser;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Models;

namespace UiPath.IdentityServer.Application.Services
{
    public class AuditService : IAuditService
    {
        // The parser instance is thread safe, so we keep it as a singleton in order to preserve the internal cache.
        private static readonly Parser _browserInfoParser = Parser.GetDefault();

        private readonly ApplicationDbContext _dbContext;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Captured at construction and used by the HttpContext property whenever the accessor
        /// returns null at call time.
        /// </summary>
        private readonly HttpContext _httpContext;
        private readonly ILogger<AuditService> _logger;
        private readonly bool _useDnsResolving;
        /// <summary>
        /// Maps an IP address string to its resolved host name.
        /// </summary>
        private readonly IMemoryCache _hostNames;

        private HttpContext HttpContext => _httpContextAccessor.HttpContext ?? _httpContext;

        public AuditService(
            IHttpContextAccessor httpContextAccessor,
            ApplicationDbContext dbContext,
            ILogger<AuditService> logger,
            IOptions<AppSettings> settings,
            IHostEnvironment hostEnvironment,
            IMemoryCache memoryCache)
        {
            _httpContextAccessor = httpContextAccessor;
            _dbContext = dbContext;
            _httpContext = httpContextAccessor.HttpContext;
            _logger = logger;
            // DNS lookups run only outside the cloud environment and only when both external audit
            // and DNS resolving are enabled in settings.
            _useDnsResolving = !hostEnvironment.IsCloud() && settings.Value.ExternalAuditSettings.EnableExternalAudit && settings.Value.DnsResolving.EnableDnsResolving;
            _hostNames = memoryCache;
        }

        public async Task DeleteUserLoginAttemptsAsync(Guid userId)
        {
            // All matching rows are loaded before removal; with none found, the save has nothing
            // to write.
            var userLoginAttempts = await _dbContext.UserLoginAttempts.Where(login => login.UserId == userId).ToListAsync(CancellationTokenProvider.Current);
            _logger.LogTrace("Removing {count} login attempts for user id {userId}", userLoginAttempts.Count, userId);

            _dbContext.UserLoginAttempts.RemoveRange(userLoginAttempts);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
        }

        public async Task AuditLoginAttemptAsync(SignInResult result, ApplicationUser user, string userName)
        {
            _logger.LogTrace("Adding login attempts for user {userName}", userName);

            var userLoginAttempt = await CreateUserLoginAttemptAsync(user);
            userLoginAttempt.Result = GetResult(result, user);
            // An explicit userName takes precedence over the user's UserName; if both are null,
            // the field stays null.
            userLoginAttempt.UserNameOrEmailAddress = userName ?? user?.UserName;
            // Overwrites the time set in CreateUserLoginAttemptAsync with a timestamp taken after
            // that method's awaited tenant and DNS lookups.
            userLoginAttempt.CreationTime = DateTime.UtcNow;

            await _dbContext.UserLoginAttempts.AddAsync(userLoginAttempt, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
        }

        public async Task AuditExternalLoginAttemptAsync(SignInResult result, ApplicationUser user)
        {
            var userLoginAttempt = await CreateUserLoginAttemptAsync(user);
            userLoginAttempt.Result = GetExternalResult(result, user);
            // When no local user exists, no name is recorded for an external attempt.
            userLoginAttempt.UserNameOrEmailAddress = user?.UserName;

            await _dbContext.UserLoginAttempts.AddAsync(userLoginAttempt, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
        }

        public async Task AuditADLoginAttempt(string userSID)
        {
            _logger.LogDebug("Adding AD login attempt for user {userSID}", userSID);

            // With a null user, no UserId, partition or tenant is set. The SID stored in the name
            // field is what GetLoginAttemptsAsync matches through userSid.
            var userLoginAttempt = await CreateUserLoginAttemptAsync(null);
            userLoginAttempt.UserNameOrEmailAddress = userSID;
            userLoginAttempt.Result = LoginAttemptResult.ADLogin;

            await _dbContext.UserLoginAttempts.AddAsync(userLoginAttempt, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
        }

        public async Task<PagedResult<UserLoginAttempt>> GetLoginAttemptsAsync(Guid? userId, string userSid, PagingOptions pagingOptions, SortOptions sortOptions, DateTimeOffset? since = null)
        {
            ApplicationUser user = null;
            // The user is loaded only to reclassify AD attempts below.
            if (userId.HasValue)
            {
                user = await _dbContext.Users.AsNoTracking().FirstOrDefaultAsync(u => u.Id == userId, CancellationTokenProvider.Current);
            }

            var loginAttemptsQuery = _dbContext.UserLoginAttempts.AsNoTracking().Include(attempt => attempt.Partition)
                .Where(l => l.UserId == userId || l.UserNameOrEmailAddress == userSid);

            if (since != null)
            {
                // Comparison is made in UTC because CreationTime is written from DateTime.UtcNow.
                loginAttemptsQuery = loginAttemptsQuery.Where(l => l.CreationTime >= since.Value.UtcDateTime);
            }

            // Rows come from an AsNoTracking query, so the Result changes below affect only the
            // returned page and are never saved.
            var loginAttempts = await loginAttemptsQuery.ToPagedResult(pagingOptions, sortOptions, CancellationTokenProvider.Current);

            foreach (var userLoginAttempt in loginAttempts.Results)
            {
                // Only attempts stored as ADLogin are reclassified.
                if (userLoginAttempt.Result != LoginAttemptResult.ADLogin)
                {
                    continue;
                }

                if (user != null)
                {
                    // Success when the user was created no later than 30 seconds after the
                    // attempt, e.g. attempt at 10:00:00 and user created 10:00:25 gives Success,
                    // created 10:00:40 gives UnknownExternalLogin.
                    userLoginAttempt.Result = user.CreationTime.CompareTo(userLoginAttempt.CreationTime.AddSeconds(30)) <= 0
                        ? LoginAttemptResult.Success
                        : LoginAttemptResult.UnknownExternalLogin;
                }
                else
                {
                    // No user row was found for the given id, so the AD attempt cannot be tied to
                    // a created user.
                    userLoginAttempt.Result = LoginAttemptResult.UnknownExternalLogin;
                }
            }

            return loginAttempts;
        }

        /// <summary>
        /// Fills the fields shared by every attempt kind. Partition and tenant are set only for a
        /// non-null user, and ClientName only when DNS resolving is on and the IP parses.
        /// </summary>
        private async Task<UserLoginAttempt> CreateUserLoginAttemptAsync(ApplicationUser user)
        {
            var ipAddress = GetClientIpAddress(HttpContext);
            var loginAttempt = new UserLoginAttempt
            {
                BrowserInfo = GetBrowserInfo(HttpContext),
                ClientIpAddress = ipAddress,
                CreationTime = DateTime.UtcNow
            };

            if (user != null)
            {
                var userPartitionId = user.MasterPartitionId;
                // Tenant is matched by the user's master partition; if there is no tenant,
                // TenantName is left null.
                var tenant = await _dbContext.Tenants.FirstOrDefaultAsync(t => t.PartitionId == userPartitionId, CancellationTokenProvider.Current);
                loginAttempt.UserId = user.Id;
                loginAttempt.PartitionId = userPartitionId;
                loginAttempt.TenantName = tenant?.Name;
            }

            // A null IP, as happens without an HTTP context, fails TryParse, so ClientName stays
            // unset.
            if (_useDnsResolving && IPAddress.TryParse(ipAddress, out var parsedIp))
            {
                loginAttempt.ClientName = await getHostName(parsedIp);
            }

            return loginAttempt;
        }

        /// <summary>
        /// Checks run in a fixed order: an unknown user always gives InvalidUserNameTenancyName,
        /// then success, lockout and not-allowed are tested. A UiSignInResult carrying
        /// FirstLoginChangePassword also counts as Success, and any other failure becomes
        /// InvalidPassword.
        /// </summary>
        private LoginAttemptResult GetResult(SignInResult result, ApplicationUser user)
        {
            if (user == null)
            {
                return LoginAttemptResult.InvalidUserNameTenancyName;
            }

            if (result.Succeeded)
            {
                return LoginAttemptResult.Success;
            }

            if (result.IsLockedOut)
            {
                return LoginAttemptResult.LockedOut;
            }

            if (result.IsNotAllowed)
            {
                return LoginAttemptResult.UserIsNotActive;
            }

            if (result is UiSignInResult uiResult && uiResult.Error?.Code == UiIdentityErrorCodes.FirstLoginChangePassword)
            {
                return LoginAttemptResult.Success;
            }

            return LoginAttemptResult.InvalidPassword;
        }

        private LoginAttemptResult GetExternalResult(SignInResult result, ApplicationUser user)
        {
            // An external login that succeeded with no local user is recorded as an unknown
            // external login, not as a failure.
            if (user == null && !result.Succeeded)
            {
                return LoginAttemptResult.ExternalFailedAuthentication;
            }

            if (user == null && result.Succeeded)
            {
                return LoginAttemptResult.UnknownExternalLogin;
            }

            // A known local user remains: success or external failure.
            if (result.Succeeded)
            {
                return LoginAttemptResult.Success;
            }

            return LoginAttemptResult.ExternalFailedAuthentication;
        }

        /// <summary>
        /// Gets the client IP address.
        /// </summary>
        /// <param name="context">HTTP context.</param>
        /// <returns>The client IP address.</returns>
        private string GetClientIpAddress(HttpContext context)
        {
            // Without a context there is no address, and DNS resolution is skipped downstream.
            if (context == null)
            {
                return null;
            }

            if (IsLocalIpAddress(context.Connection))
            {
                // Connections judged local are always recorded as the IPv4 loopback, even when
                // they arrive over IPv6.
                return "127.0.0.1";
            }

            var remoteIpAddress = context.Connection.RemoteIpAddress;
            return (remoteIpAddress != null && remoteIpAddress.IsIPv4MappedToIPv6 ? remoteIpAddress.MapToIPv4() : remoteIpAddress)?.ToString();
        }

        /// <summary>
        /// Gets the browser info (browser and OS) from the HTTP context.
        /// </summary>
        /// <param name="context">HTTP context.</param>
        /// <returns>A string containing the browser and OS info</returns>
        private string GetBrowserInfo(HttpContext context)
        {
            var userAgentHeader = context?.Request?.Headers?["User-Agent"];
            string userAgent = userAgentHeader.HasValue ? (string)userAgentHeader.Value : null;
            if (string.IsNullOrWhiteSpace(userAgent))
            {
                return null;
            }

            try
            {
                var client = _browserInfoParser.Parse(userAgent);
                // Browser family with major.minor version, followed by the string form of the
                // parsed OS.
                return $"{client.UA.Family} {client.UA.Major}.{client.UA.Minor} / {client.OS}";
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Unable to parse user agent '{userAgent}'", userAgent);
                // When parsing fails, the raw User-Agent is stored so the information is kept.
                return userAgent;
            }
        }

        private bool IsLocalIpAddress(ConnectionInfo connection)
        {
            if (connection.RemoteIpAddress == null && connection.LocalIpAddress == null)
            {
                return true;
            }

            if (connection.RemoteIpAddress == null)
            {
                return false;
            }

            if (IPAddress.IsLoopback(connection.RemoteIpAddress))
            {
                if (connection.RemoteIpAddress.AddressFamily.Equals(System.Net.Sockets.AddressFamily.InterNetworkV6))
                {
                    return true;
                }
            }

            if (connection.LocalIpAddress != null)
            {
                return connection.RemoteIpAddress.Equals(connection.LocalIpAddress);
            }

            // for in memory TestServer or when dealing with default connection info
            return IPAddress.IsLoopback(connection.RemoteIpAddress);
        }

        /// <summary>
        /// Cache hits return at once, and successful lookups are cached for one day. On failure the
        /// IP string is returned uncached, so the lookup is retried on the next attempt from that
        /// address.
        /// </summary>
        private async Task<string> getHostName(System.Net.IPAddress ipAddress)
        {
            if (_hostNames.TryGetValue(ipAddress.ToString(), out string result))
            {
                return result;
            }

            try
            {
                var hostEntry = await System.Net.Dns.GetHostEntryAsync(ipAddress);
                _hostNames.Set(ipAddress.ToString(), hostEntry.HostName, TimeSpan.FromDays(1));
                return hostEntry.HostName;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "An error occurred while getting the IP address host name.");
            }

            return ipAddress.ToString();
        }
    }
}
