/*
 * Moves settings read from a legacy web.config into the identity database for the host partition.
 * MigrateAsync first walks the XML with an appSettings parser and a saml2 parser. It then runs the
 * provider migrations in a fixed order; each reads the parsed key/value data and writes
 * ExternalIdentityProvider rows or host settings through the one ApplicationDbContext created in
 * the constructor. Parsing must come before the migrations, because every migration reads the
 * parsers' collected state rather than the XML. Each provider step commits its own changes, so an
 * exception in a later step leaves the earlier saved steps in place.
 */
using System.Xml.Linq;
using DataMigrator.Cli.Migrators.WebConfigMigrator;
using DataMigrator.Cli.Seeders;
using Microsoft.AspNetCore.Authentication.Google;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Migrators.ConfigMigrator;

public class WebConfigMigrator
{
    private readonly ILogger _logger;
    private readonly XDocument _webConfigDocument;
    private readonly WebConfigAppSettingsParser _appSettingsParser;
    private readonly Saml2Parser _saml2Parser;
    private readonly string _identityServerUrl;
    private readonly ApplicationDbContext _applicationDbContext;
    private readonly Partition _hostPartition;
    private readonly string _encryptionKey;

    /// <summary>
    /// Holds the values parsed from the appSettings section once MigrateAsync has run ParseFile.
    /// The parser itself is always created in the constructor.
    /// </summary>
    public IDictionary<string, string> AppSettingsData => _appSettingsParser?.Data;

    public WebConfigMigrator(
        XDocument webConfigDocument,
        Func<ApplicationDbContext> destinationDbContextFactory,
        ILogger logger,
        string identityServerUrl,
        Partition hostPartition,
        string encryptionKey = null)
    {
        _webConfigDocument = webConfigDocument;
        _logger = logger;
        _appSettingsParser = new WebConfigAppSettingsParser(logger);
        _saml2Parser = new Saml2Parser(logger);
        // The factory is invoked once here, so every migration step shares this single context and
        // its change tracker for the lifetime of the migrator.
        _applicationDbContext = destinationDbContextFactory();
        _identityServerUrl = identityServerUrl;
        _hostPartition = hostPartition;
        _encryptionKey = encryptionKey;
    }

    /// <summary>
    /// A null document makes the whole migration a no-op. Otherwise parsing runs before any
    /// database work, because the provider steps read only the parsers' collected data.
    /// </summary>
    public async Task MigrateAsync()
    {
        if (_webConfigDocument == null)
        {
            return;
        }

        ParseFile();
        await MigrateExternalIdentityProvidersAsync();
    }

    /// <summary>
    /// GoogleOptions.Validate throws when required OAuth options such as ClientId or ClientSecret
    /// are empty. A missing key, which the getters below return as an empty string, therefore
    /// yields false. CallbackPath is set only so the check does not fail on it.
    /// </summary>
    private static bool IsValidGoogleAuthenticationConfiguration(string clientId, string clientSecret)
    {
        try
        {
            new GoogleOptions { ClientId = clientId, ClientSecret = clientSecret, CallbackPath = "/google-signin" }.Validate();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Azure AD needs only a client id. An empty or whitespace id is rejected, including the empty
    /// string that GetAzureAdClientId returns for a missing key.
    /// </summary>
    private static bool IsValidAzureAdConfiguration(string clientId)
    {
        return !string.IsNullOrWhiteSpace(clientId);
    }

    /// <summary>
    /// appSettings is parsed first and outside the try block because the saml2 error handler calls
    /// IsSaml2Enabled, which reads the appSettings data. An appSettings parse error propagates to
    /// the caller.
    /// </summary>
    private void ParseFile()
    {
        _appSettingsParser.ParseDescendantsAndSelf(_webConfigDocument.Root);
        try
        {
            _saml2Parser.ParseDescendantsAndSelf(_webConfigDocument.Root);
        }
        catch (Exception e)
        {
            _logger.Error(e, "And error occurred while parsing the saml2 web config section. The saml2 configuration will not be migrated");
            // A saml2 parse failure is only logged and swallowed when saml2 is not enabled. When
            // externalauth.saml2.enabled parses as true, the exception is rethrown and the
            // migration stops before any database writes.
            if (IsSaml2Enabled())
            {
                throw;
            }
        }

        // Any element named nlog, at any depth and in any case, only triggers a warning. Nothing
        // from it is migrated.
        if (_webConfigDocument.Descendants().Any(d => "nlog".Equals(d.Name.LocalName, StringComparison.OrdinalIgnoreCase)))
        {
            _logger.Warning("Custom nlog configurations must be migrated manually");
        }
    }

    /// <summary>
    /// The steps run strictly in sequence against the shared context. The authentication settings
    /// step runs last, after all four provider steps; an exception in any step skips the ones after
    /// it.
    /// </summary>
    private async Task MigrateExternalIdentityProvidersAsync()
    {
        _logger.Information("Starting to migrate external identity providers.");
        await MigrateWindowsAuthenticationAsync();
        await MigrateAzureAdAuthenticationAsync();
        await MigrateSaml2AuthenticationAsync();
        await MigrateGoogleOpenIdAuthenticationAsync();
        _logger.Information("Starting to migrate application settings to host partition settings.");
        await MigrateAuthenticationSettingsAsync();
    }

    /// <summary>
    /// Runs only when windowsauth.enabled is present. Unlike the other providers, an existing
    /// Windows provider is updated rather than skipped.
    /// </summary>
    private async Task MigrateWindowsAuthenticationAsync()
    {
        if (_appSettingsParser.Data.TryGetValue("windowsauth.enabled", out var windowsAuthEnabledKeyValue))
        {
            _logger.Information(
                "Migrating window authentication. {windowsAuthEnabledKey} value is {windowsAuthEnabledKeyValue}",
                "windowsauth.enabled",
                windowsAuthEnabledKeyValue);

            // Looks the provider up by scheme and host partition, so rerunning the migration
            // reuses the same row instead of adding a duplicate.
            var windowsProvider = await _applicationDbContext.ExternalIdentityProviders
                                        .FirstOrDefaultAsync(idp => idp.AuthenticationScheme == "Windows.Scheme" && idp.PartitionId == _hostPartition.Id);
            if (windowsProvider is null)
            {
                windowsProvider = new ExternalIdentityProvider
                {
                    PartitionId = _hostPartition.Id,
                    DisplayName = "Windows",
                    AuthenticationScheme = "Windows.Scheme",
                    IsActive = false
                };
                // The new provider is added inactive. IsActive is set below only when the enabled
                // value parses as a boolean, so a value like "yes" leaves a new provider inactive
                // and an existing one unchanged.
                await _applicationDbContext.ExternalIdentityProviders.AddAsync(windowsProvider);
            }
            else
            {
                _logger.Information("The windows authentication is already migrated, updating values");
            }

            if (bool.TryParse(windowsAuthEnabledKeyValue, out var isActive))
            {
                windowsProvider.IsActive = isActive;
                if (isActive)
                {
                    // A missing key leaves the out value null, and that null is passed on to
                    // SetHostSettingAsync for the matching setting. The same holds for each lookup
                    // below.
                    _appSettingsParser.Data.TryGetValue("windowsauth.domain", out var windowsAuthDomainKeyValue);
                    // The domain is concatenated into a JSON string. A domain value CORP gives
                    // {"Domain": "CORP"}, and a missing key gives {"Domain": ""} because
                    // concatenating null yields an empty string.
                    var settingsJson = "{\"Domain\": \"" + windowsAuthDomainKeyValue + "\"}";
                    await SeederHelper.AddHostDirectoryConnectionAsync(_applicationDbContext, "ad", settingsJson, _encryptionKey, "EncryptionKey2021", false, _logger);
                    _appSettingsParser.Data.TryGetValue("windowsauth.groupmembershipfetchstrategy", out var groupMembershipFetchStrategyKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.ActiveDirectory.GroupMembershipFetchStrategy", groupMembershipFetchStrategyKeyValue, _logger);
                    _appSettingsParser.Data.TryGetValue("windowsauth.authorizationgroupscacheexpirehours", out var authorizationGroupsCacheExpireHoursKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.ActiveDirectory.AuthorizationGroupsCacheExpirationHours", authorizationGroupsCacheExpireHoursKeyValue, _logger);
                    _appSettingsParser.Data.TryGetValue("activedirectory.searchinputminimumlength", out var searchInputMinimumLengthKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.SearchInputMinimumLength", searchInputMinimumLengthKeyValue, _logger);
                    _appSettingsParser.Data.TryGetValue("activedirectory.searchresultssizelimit", out var searchInputResultsSizeLimitKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.SearchResultsSizeLimit", searchInputResultsSizeLimitKeyValue, _logger);
                    _appSettingsParser.Data.TryGetValue("activedirectory.searchresultstimelimitseconds", out var searchResultsTimeLimitSecondsKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.ActiveDirectory.SearchResultsTimeLimitSeconds", searchResultsTimeLimitSecondsKeyValue, _logger);
                    _appSettingsParser.Data.TryGetValue("activedirectory.usenativedomainresolver", out var useNativeDomainResolverKeyValue);
                    await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Directory.ActiveDirectory.UseNativeDomainResolver", useNativeDomainResolverKeyValue, _logger);
                    // The cache expiration is fixed at 43200 seconds (12 hours) rather than read
                    // from appSettings.
                    await SeederHelper.SetHostSettingAsync(
                        _applicationDbContext,
                        _hostPartition,
                        "Directory.ActiveDirectory.CacheExpirationSeconds",
                        43200.ToString(),
                        _logger);
                }
                else
                {
                    // When Windows auth is disabled, the keys of all host-partition settings are
                    // loaded. Only the directory settings not yet present are added, and existing
                    // values are left untouched.
                    var activeDirectorySettings = await _applicationDbContext.Settings
                        .Where(s => s.PartitionId == _hostPartition.Id)
                        .Select(s => s.Key)
                        .ToListAsync();

                    // Each missing directory setting gets an empty value, except the group cache
                    // hours, which gets "0", and the cache expiration, which gets 43200.
                    var settingsToAdd = new List<Setting>();

                    if (!activeDirectorySettings.Contains("Directory.SearchInputMinimumLength"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.SearchInputMinimumLength",
                                       Value = string.Empty,
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.SearchResultsSizeLimit"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.SearchResultsSizeLimit",
                                       Value = string.Empty,
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.ActiveDirectory.SearchResultsTimeLimitSeconds"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.ActiveDirectory.SearchResultsTimeLimitSeconds",
                                       Value = string.Empty,
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.ActiveDirectory.UseNativeDomainResolver"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.ActiveDirectory.UseNativeDomainResolver",
                                       Value = string.Empty,
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.ActiveDirectory.GroupMembershipFetchStrategy"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.ActiveDirectory.GroupMembershipFetchStrategy",
                                       Value = string.Empty,
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.ActiveDirectory.AuthorizationGroupsCacheExpirationHours"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.ActiveDirectory.AuthorizationGroupsCacheExpirationHours",
                                       Value = "0",
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    if (!activeDirectorySettings.Contains("Directory.ActiveDirectory.CacheExpirationSeconds"))
                    {
                        settingsToAdd.Add(new Setting
                                   {
                                       Key = "Directory.ActiveDirectory.CacheExpirationSeconds",
                                       Value = 43200.ToString(),
                                       PartitionId = _hostPartition.Id
                                   });
                    }

                    // AddRange only stages the rows. They are written by the SaveChangesAsync at
                    // the end of this method.
                    _applicationDbContext.Settings.AddRange(settingsToAdd);
                }
            }
            
            // IsExclusive takes the parsed auto-login value, true or false. A missing or
            // non-boolean value leaves it as it was.
            if (_appSettingsParser.Data.TryGetValue("windowsauth.autologin.enabled", out var windowsAuthAutoLoginEnabledKeyValue) && bool.TryParse(windowsAuthAutoLoginEnabledKeyValue, out var isExclusive))
            {
                _logger.Information("The windows authentication auto-login is enabled.");
                windowsProvider.IsExclusive = isExclusive;
            }

            // A single save commits the provider insert or update together with the staged
            // settings.
            await _applicationDbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Skips entirely if an AzureAD provider already exists for the host partition, so values
    /// changed in web.config after a first run are not applied.
    /// </summary>
    private async Task MigrateAzureAdAuthenticationAsync()
    {
        if (_appSettingsParser.Data.TryGetValue("externalauth.azuread.enabled", out var azureADEnabledKeyValue))
        {
            _logger.Information(
                "Migrating AzureAD. {azureAdAuthEnabled} value is {azureADEnabledKeyValue}",
#pragma warning disable SA1131
                "externalauth.azuread.enabled",
#pragma warning restore SA1131
                azureADEnabledKeyValue);

            var provider = await _applicationDbContext.ExternalIdentityProviders
                                .FirstOrDefaultAsync(idp => idp.AuthenticationScheme == "AzureAD" && idp.PartitionId == _hostPartition.Id);
            if (provider is not null)
            {
                _logger.Information("The AzureAD authentication is already migrated, skipping migration.");
                return;
            }

            var clientId = GetAzureAdClientId();
            if (!IsValidAzureAdConfiguration(clientId))
            {
                _logger.Warning("The AzureAD authentication configuration is invalid, skipping migration.");
                return;
            }

            // A value that does not parse as a boolean leaves isActive false, so the provider is
            // still created but inactive.
            bool.TryParse(azureADEnabledKeyValue, out var isActive);
            provider = new ExternalIdentityProvider
            {
                PartitionId = _hostPartition.Id,
                DisplayName = "AzureAD",
                AuthenticationScheme = "AzureAD",
                Authority = "https://login.microsoftonline.com/common",
                ClientId = clientId,
                IsActive = isActive,
            };
            await _applicationDbContext.ExternalIdentityProviders.AddAsync(provider);

            await _applicationDbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Follows the same pattern as Azure AD, but both client id and client secret must pass
    /// GoogleOptions validation. The existence check uses the lowercase scheme name "google".
    /// </summary>
    private async Task MigrateGoogleOpenIdAuthenticationAsync()
    {
        if (_appSettingsParser.Data.TryGetValue("externalauth.google.enabled", out var googleEnabledKeyValue))
        {
            _logger.Information(
                "Migrating Google OpenID. {googleOpenIdAuthEnabled} value is {googleEnabledKeyValue}",
#pragma warning disable SA1131
                "externalauth.google.enabled",
#pragma warning restore SA1131
                googleEnabledKeyValue);

            var googleProvider = await _applicationDbContext.ExternalIdentityProviders
                                    .FirstOrDefaultAsync(idp => idp.AuthenticationScheme == "google" && idp.PartitionId == _hostPartition.Id);
            if (googleProvider is not null)
            {
                _logger.Information("Google provider already exists, skipping migration.");
                return;
            }

            var clientId = GetGoogleClientId();
            var clientSecret = GetGoogleClientSecret();
            if (!IsValidGoogleAuthenticationConfiguration(clientId, clientSecret))
            {
                _logger.Warning(
                    "Google provider configuration {clientId} is invalid, skipping migration.",
                    clientId);
                return;
            }

            bool.TryParse(googleEnabledKeyValue, out var isActive);
            googleProvider = new ExternalIdentityProvider
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                PartitionId = _hostPartition.Id,
                DisplayName = "SignIn with Google",
                AuthenticationScheme = "google",
                IsActive = isActive,
            };

            await _applicationDbContext.ExternalIdentityProviders.AddAsync(googleProvider);
            await _applicationDbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Gated on the saml2 parser having produced a settings object, not on the enabled flag. The
    /// flag only decides whether the new provider is active.
    /// </summary>
    private async Task MigrateSaml2AuthenticationAsync()
    {
        if (_saml2Parser.Saml2ProviderSetting is not null)
        {
            _appSettingsParser.Data.TryGetValue("externalauth.saml2.enabled", out var saml2EnabledKeyValue);
            _logger.Information(
                "Migrating Saml2 value. {saml2AuthEnabled} value is {saml2EnabledKeyValue}",
#pragma warning disable SA1131
                "externalauth.saml2.enabled",
#pragma warning restore SA1131
                saml2EnabledKeyValue);

            var samlProvider = await _applicationDbContext.ExternalIdentityProviders
                                   .FirstOrDefaultAsync(idp => idp.AuthenticationScheme == "Saml2" && idp.PartitionId == _hostPartition.Id);
            if (samlProvider is not null)
            {
                _logger.Information("The saml2 authentication is already migrated, skipping migration.");
                return;
            }

            // A missing or non-boolean externalauth.saml2.enabled makes the provider inactive.
            bool isActive = bool.TryParse(saml2EnabledKeyValue, out var isSaml2Active) && isSaml2Active;

            // The URL is lowercased and used as the entity id, keeping any trailing slash as
            // given. The return URL trims trailing slashes before appending its path. For example,
            // a URL ending in "/Identity/" gives an entity id ending in "/identity/" and a return
            // URL ending in "/identity/externalidentity/saml2redirectcallback".
            var urlWithTrailingSlash = _identityServerUrl.ToLower();
            _saml2Parser.Saml2ProviderSetting.ServiceProviderEntityId = urlWithTrailingSlash;
            _saml2Parser.Saml2ProviderSetting.ReturnUrl = urlWithTrailingSlash.TrimEnd('/') + "/externalidentity/saml2redirectcallback";

            // Enum.Parse here is case-sensitive and throws on an unknown strategy name, which
            // aborts this step and the Google and settings steps that follow. The identifier claim
            // is read only when a strategy is present, and it is null when its key is missing.
            if (_appSettingsParser.Data.TryGetValue("externalauth.usermappingstrategy", out var userMappingStrategy))
            {
                _saml2Parser.Saml2ProviderSetting.ExternalAuthUserMappingStrategy =
                    Enum.Parse<ExternalUserMappingStrategy>(userMappingStrategy);
                _saml2Parser.Saml2ProviderSetting.ExternalAuthUserIdentifierClaim =
                    _appSettingsParser.Data.TryGetValue("externalauth.useridentifierclaim", out var userIdentifierClaim)
                        ? userIdentifierClaim
                        : null;
            }

            // The parser's settings object, changed above, is serialized whole into the provider's
            // Settings property as JSON.
            samlProvider = new ExternalIdentityProvider
            {
                PartitionId = _hostPartition.Id,
                DisplayName = "Saml2",
                AuthenticationScheme = "Saml2",
                IsActive = isActive,
                Settings = JsonConvert.SerializeObject(_saml2Parser.Saml2ProviderSetting),
            };
            _logger.Information("Saving saml2 settings {saml2Settings}", samlProvider.Settings);

            await _applicationDbContext.ExternalIdentityProviders.AddAsync(samlProvider);

            await _applicationDbContext.SaveChangesAsync();
        }
    }

    /// <summary>
    /// These three getters map a missing key to an empty string rather than null, so the validity
    /// checks receive an empty value and reject it.
    /// </summary>
    private string GetAzureAdClientId() =>
        _appSettingsParser.Data.TryGetValue("externalauth.azuread.applicationid", out var clientId) ? clientId : string.Empty;

    private string GetGoogleClientId() => _appSettingsParser.Data.TryGetValue("externalauth.google.clientid", out var clientId) ? clientId : string.Empty;

    private string GetGoogleClientSecret() => _appSettingsParser.Data.TryGetValue("externalauth.google.clientsecret", out var clientSecret) ? clientSecret : string.Empty;

    /// <summary>
    /// True only when the key exists and parses as true. A missing key or a value like "1" gives
    /// false.
    /// </summary>
    private bool IsSaml2Enabled() => _appSettingsParser.Data.TryGetValue("externalauth.saml2.enabled", out var saml2Enabled) && bool.TryParse(saml2Enabled, out var saml2) && saml2;

    /// <summary>
    /// Each flag is copied only if it is present and a valid boolean. XmlConvert.ToString writes it
    /// as lowercase "true" or "false", so "True" in web.config is stored as "true".
    /// </summary>
    private async Task MigrateAuthenticationSettingsAsync()
    {
        if (_appSettingsParser.Data.TryGetValue("auth.enablebasicauthenticationforhosttenant", out var enableBasicAuthentication)
            && bool.TryParse(enableBasicAuthentication, out var enableBasicAuthenticationParsed))
        {
            await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Auth.EnableBasicAuthenticationForHostTenant", System.Xml.XmlConvert.ToString(enableBasicAuthenticationParsed), _logger);
        }

        if (_appSettingsParser.Data.TryGetValue("auth.restrictbasicauthentication", out var restrictBasicAuthentication)
            && bool.TryParse(restrictBasicAuthentication, out var restrictBasicAuthenticationParsed))
        {
            await SeederHelper.SetHostSettingAsync(_applicationDbContext, _hostPartition, "Auth.RestrictBasicAuthentication", System.Xml.XmlConvert.ToString(restrictBasicAuthenticationParsed), _logger);
        }

        // Saves whether or not either flag was written.
        await _applicationDbContext.SaveChangesAsync();
    }
}
