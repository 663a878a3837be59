/*
 * Connects Orchestrator users and tenants to a Sisense analytics server through a lazily created
 * client, and adds tables and build settings to elasticubes. GetJwtTokenAsync checks the user,
 * matches their Analytics permissions to a tenant Editor or Consumer group on Sisense, creates or
 * updates the Sisense user, and signs a token with the Sisense SSO secret.
 * JwtAuthenticationReplyUri then builds the portal login address from that token. The wait methods
 * poll data source status a bounded number of times, pausing between attempts. Settings, users,
 * permissions and tenant names come from injected services.
 */
using Abp.Authorization;
using Abp.Configuration;
using Abp.Dependency;
using Abp.MultiTenancy;
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Enums;
using UiPath.Orchestrator.Analytics.Core.Exceptions;
using UiPath.Orchestrator.Analytics.Core.Helpers;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Core.Services.Users;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    // We need to scope this component as a singleton, so that we can create client connections as singletons
    // and retain javascript authentication across all our apis
    public class SiSenseManager : ISiSenseManager, ISingletonDependency
    {
        /// <summary>
        /// The client is created only when Client is first read, not at construction.
        /// </summary>
        private readonly Lazy<ISiSenseClient> _sisenseClient;
        private readonly IUiSettingManager _settingsManager;
        private readonly IUserManager _userManager;
        private readonly IPermissionChecker _permissionChecker;
        private readonly ITenantCache _tenantCache;

        // from: https://docs.sisense.com/main/SisenseLinux/localization.htm?Highlight=localization#SupportedLanguages
        // roughly matches built-in supported cultures (e.g. DotNet Framework) excluding uz-UZ (uses only as a latin culture, cyrillic not supported)
        private readonly HashSet<string> _sisenseSupportedCultures = new HashSet<string>()
        {
            "de-DE",
            "en-US",
            "es-AR",
            "es-ES",
            "fr-FR",
            "it-IT",
            "ja-JP",
            "nl-NL",
            "pt-BR",
            "ru-RU",
            "zh-CN"
        };

        public SiSenseManager(
            Lazy<ISiSenseClient> sisenseClient,
            IUiSettingManager settingsManager,
            IUserManager userManager,
            IPermissionChecker permissionChecker,
            ITenantCache tenantCache)
        {
            _sisenseClient = sisenseClient;
            _settingsManager = settingsManager;
            _userManager = userManager;
            _permissionChecker = permissionChecker;
            _tenantCache = tenantCache;
        }

        /// <summary>
        /// Defaults to a no-op logger so the Warn call works when no logger is assigned; the setter
        /// allows replacing it after construction.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        private ISiSenseClient Client => _sisenseClient.Value;

        /// <summary>
        /// Returns the first cube whose Title equals cubeName in an ordinal, case-sensitive match,
        /// or null if none match. For example, "Sales" does not match "sales". A null cubeName is
        /// compared as an empty string.
        /// </summary>
        public static GetElasticubesResponse GetElasticubeByName(IEnumerable<GetElasticubesResponse> elasticubes, string cubeName)
        {
            return elasticubes.FirstOrDefault(elasticube => string.Equals(cubeName ?? "", elasticube.Title, StringComparison.Ordinal));
        }

        /// <summary>
        /// The user checks run in order and each throws an AnalyticsException with its own error
        /// code. All of them come before any Sisense call, so a rejected user causes no remote
        /// changes.
        /// </summary>
        public async Task<string> GetJwtTokenAsync(long? userId)
        {
            if (!userId.HasValue)
            {
                throw new AnalyticsException(ErrorCode.UserNotFound);
            }

            var user = await _userManager.GetUserByIdAsync(userId.Value);
            if (user == null)
            {
                throw new AnalyticsException(ErrorCode.UserNotFound);
            }

            if (!user.TenantId.HasValue)
            {
                throw new AnalyticsException(ErrorCode.UserIsHostUser);
            }

            if (string.IsNullOrEmpty(user.EmailAddress))
            {
                throw new AnalyticsException(ErrorCode.UserHasNoEmail);
            }

            var analyticsUser = user.EmailAddress;

            // for licensing restrictions, this should never happen
            // if so, we need to establish a new account for it. Cannot use this email address to log in.
            var adminAnalyticsAccount = await _settingsManager.GetSettingValueAsync("Insights.Portal.AdminUser");
            // The comparison ignores case, so an email differing from the configured admin account
            // only by letter case is still refused.
            if (string.Equals(analyticsUser, adminAnalyticsAccount, StringComparison.OrdinalIgnoreCase))
            {
                throw new AnalyticsException(ErrorCode.AdminEmailProhibited);
            }

            var hasAnalyticsEditPermission = await _permissionChecker.IsGrantedAsync("Analytics.Edit");
            // Edit implies View, and the short-circuit skips the second permission check when Edit
            // is granted.
            var hasAnalyticsViewPermission = hasAnalyticsEditPermission || await _permissionChecker.IsGrantedAsync("Analytics.View");

            // The lookup happens before the view check so that a user who has lost view permission
            // has an existing Sisense account deleted before NotAuthorized is thrown.
            string sisenseUserId = await Client.GetUserIdAsync(user.EmailAddress);

            if (!hasAnalyticsViewPermission)
            {
                if (sisenseUserId != null)
                {
                    await Client.DeleteUserAsync(sisenseUserId);
                }
                throw new AnalyticsException(ErrorCode.NotAuthorized);
            }

            // Builds the group name from the tenancy name and the edit flag, e.g. tenancy "acme"
            // with edit permission gives "acme-Editor".
            var sisenseUserGroupName = SisenseUserGroupName(_tenantCache.Get(user.TenantId.Value).TenancyName, hasAnalyticsEditPermission);
            string sisenseGroupId = await Client.GetGroupIdAsync(sisenseUserGroupName);

            // Throwing here, before the create/edit branch, means no Sisense user is created or
            // changed for a tenant whose group is missing.
            if (string.IsNullOrEmpty(sisenseGroupId))
            {
                throw new AnalyticsException(ErrorCode.TenantNotProvisioned);
            }

            string cultureName = GetSisenseUICulture();

            // create sisense user
            if (sisenseUserId == null)
            {
                sisenseUserId = await Client.CreateUserAsync(user.EmailAddress, hasAnalyticsEditPermission, cultureName);
            }
            else
            {
                // An existing user is removed from every current group before being re-added at
                // the end. Without this, a change such as Editor to Consumer would leave the old
                // membership in place. A null group list skips the removal.
                var sisenseUserGroups = await Client.GetUserGroups(sisenseUserId);
                if (sisenseUserGroups != null)
                {
                    foreach (string previousGroupId in sisenseUserGroups)
                    {
                        await Client.DeleteUserFromGroup(previousGroupId, sisenseUserId);
                    }
                }

                await Client.EditUserAsync(sisenseUserId, user.EmailAddress, hasAnalyticsEditPermission, cultureName);
            }

            await Client.AddUserToGroup(sisenseGroupId, sisenseUserId);
            // The shared secret is fetched on every call and used to sign a token for the email
            // address.
            string secret = await Client.GetSSOSharedSecretAsync();
            return JwtTokenProvider.GetToken(user.EmailAddress, secret);
        }

        public async Task<Uri> JwtAuthenticationReplyUri(string token, string returnTo)
        {
            var baseAddress = await _settingsManager.GetSettingValueAsync("Insights.Portal.BaseUrl");
            // The relative part starts with "/", so it replaces any path in the base URL and keeps
            // only its scheme and host. new Uri throws if the setting is not an absolute URI.
            return new Uri(new Uri(baseAddress), $"/jwt?jwt={token}&return_to={returnTo}");
        }

        public async Task AddTableToElasticubeAsync(string elasticubeOid, string tableName, DatasetConnection connection, DatasetTableConfigOptions configOptions)
        {
            // The server comes from the connection's "Server" parameter. The import query is
            // passed along so the schema lookup describes the configured query's columns.
            var tableSchemaDetailsConnection = new TableSchemaDetailsConnection
            {
                Server = connection.Parameters["Server"].ToString(),
                ImportQuery = configOptions.ImportQuery
            };

            ConnectionSchemaResponse connSchemaResponse = await Client.GetLiveConnectionSchemaAsync(
                connection.Provider,
                tableName,
                connection.Schema,
                tableSchemaDetailsConnection
            );

            // If the schema has no columns or any column name is empty, a warning is logged and
            // the cube is left unchanged.
            if (connSchemaResponse.Columns == null || connSchemaResponse.Columns.Count == 0 ||
                connSchemaResponse.Columns.Any(column => String.Empty.Equals(column.ColumnName, StringComparison.CurrentCulture)))
            {
                Logger.Warn($"Could not get columns for {tableName} in cube {elasticubeOid}.");
                return;
            }

            // The table's Id and Name are both tableName, and its Oid is a fresh GUID. Each column
            // keeps its name and DbType.
            var dataTable = new DatasetTable
            {
                Id = tableName,
                Name = tableName,
                Oid = RandomId(),
                Hidden = false,
                BuildBehavior = new TableBuildBehavior { Type = "sync" },
                Columns = connSchemaResponse.Columns.Select(c => new Column { Id = c.ColumnName, Name = c.ColumnName, Type = c.DbType }).ToList(),
                ConfigOptions = configOptions
            };

            // The suggested oid and the name get fresh GUIDs, so each call produces a separately
            // identified dataset.
            var request = new AddDatasetToElasticubeRequest
            {
                Parameters = new AddDatasetToElasticubeRequestParameters
                {
                    ElasticubeOid = elasticubeOid,
                    Connection = connection,
                    Tables = new List<DatasetTable> { dataTable },
                    SuggestedOid = RandomId(),
                    Name = RandomId()
                }
            };

            await Client.AddDatasetToElasticubeAsync(request);
        }

        public async Task SetIncrementalBuildOnColumnAsync(string elasticubeOid, string tableName, string columnName)
        {
            var elasticube = await Client.GetElasticubeByOidAsync(elasticubeOid);
            // Searches the tables of every dataset in the cube by exact name. SingleOrDefault
            // throws if two tables share the name. If no table or column matches, the
            // null-conditional operators pass a null oid on to the client.
            var table = elasticube.Datasets.SelectMany(d => d.Schema.Tables).SingleOrDefault(t => t.Name == tableName);
            var column = table?.Columns.SingleOrDefault(c => c.Name == columnName);
            // Switches the table to accumulative builds keyed on the column's last stored value.
            var tableBuildBehavior = new TableBuildBehavior
            {
                Type = "accumulativeSync",
                AccumulativeConfig = new AccumulativeConfig
                {
                    Type = "lastStored",
                    Column = column?.Oid
                }
            };

            await Client.SetTableBuildBehaviorAsync(elasticubeOid, table?.Oid, tableBuildBehavior);
        }

        /// <summary>
        /// Polls up to retries times and returns true once a data source has this title and status
        /// 2. A retries value of zero or less returns false without polling. A failed attempt waits
        /// even when it is the last one; for example, retries 3 with a 10 second period polls three
        /// times and waits up to 30 seconds.
        /// </summary>
        public async Task<bool> WaitForBuildToComplete(string server, string elasticubeTitle, int retries, TimeSpan retryPeriod)
        {
            bool buildSucceeded = false;
            int retryCount = 0;
            while (!buildSucceeded && retryCount < retries)
            {
                retryCount++;
                var dataSources = await Client.GetDataSourceAsync(server);
                var dataSource = dataSources.FirstOrDefault(status => elasticubeTitle == status.Title && status.Status == 2);
                if (dataSource != null)
                {
                    buildSucceeded = true;
                }
                else
                {
                    // cube is still building
                    await Task.Delay(retryPeriod);
                }
            }
            return buildSucceeded;
        }

        /// <summary>
        /// Counts data sources with status 514 and returns true once fewer than buildLimit are
        /// found. For example, a limit of 2 with one such source succeeds on the first poll. A
        /// buildLimit of zero or less can never succeed, so false is returned after all retries.
        /// </summary>
        public async Task<bool> WaitForBuildFreeSpace(string server, int buildLimit, int retries, TimeSpan retryPeriod)
        {
            bool buildSpace = false;
            var retryCount = 0;
            while (!buildSpace && retryCount < retries)
            {
                retryCount++;
                var dataSources = await Client.GetDataSourceAsync(server);

                var buildsInProgress = dataSources.Count(status => status.Status == 514);

                if (buildsInProgress < buildLimit)
                {
                    buildSpace = true;
                }
                else
                {
                    // cube is still processing, no build space available
                    await Task.Delay(retryPeriod);
                }
            }
            return buildSpace;
        }

        /// <summary>
        /// Produces a new GUID string; used for the table Oid and for the dataset's suggested oid
        /// and name.
        /// </summary>
        private static string RandomId()
        {
            return Guid.NewGuid().ToString();
        }

        private static string SisenseUserGroupName(string tenantName, bool hasAnalyticsEditPermission)
        {
            // For example, tenancy "acme" without edit permission gives "acme-Consumer".
            return $"{tenantName}-{(hasAnalyticsEditPermission ? "Editor" : "Consumer")}";
        }

        private string GetSisenseUICulture()
        {
            // A full culture name in the supported set, such as "de-DE", is returned as is. Any
            // other name falls to the switch, which only matches two-letter names. So "de" maps to
            // "de-DE", but "de-AT", "zh-Hans" and the invariant culture's empty name all become
            // "en-US".
            var cultureName = CultureInfo.CurrentUICulture.Name;
            if (cultureName.Contains("-") &&
                _sisenseSupportedCultures.Contains(cultureName))
            {
                return cultureName;
            }

            // try sisense 2-letter culture support
            return cultureName switch
            {
                "de" => "de-DE",
                "en" => "en-US",
                "es" => "es-ES",
                "fr" => "fr-FR",
                "it" => "it-IT",
                "ja" => "ja-JP",
                "nl" => "nl-NL",
                "pt" => "pt-BR",
                "ru" => "ru-RU",
                "zh" => "zh-CN",
                _ => "en-US"
            };
        }
    }
}
