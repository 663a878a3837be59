/*
 * Reads, stores and erases a licence kept as a raw string under one key in a tenant's key-value
 * store, and derives a registration state from it. Each public operation builds a KeyValueStorage
 * over the tenant's persist service and loads the whole dictionary. Where needed, it decodes the
 * raw string through the licence library, together with model data from
 * LicensingModelDataProvider. The state merges two readings of the decoded licence, the status
 * written into it and a local check of its dates and start-date record, through a fixed table.
 * Writes and erasures first decode the licence to pick user or machine scope, then save the loaded
 * dictionary back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.OperationStatus;
using UiPath.Licensing.Library.Extended.Exceptions;
using UiPath.Licensing.Library.Extended.Models;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    /// Keeps no licence between calls; every method reloads the store, so each result reflects what
    /// is persisted at that moment.
    /// </summary>
    internal class LicenseHandler : ILicenseHandler
    {
        /// <summary>
        /// Prefix for logged exceptions that are not LicenseException in GetRegistrationStateAsync,
        /// and for every failure in GetLicenseAsync.
        /// </summary>
        private const string UnexpectedExceptionMessage = "Unexpected exception:";
        /// <summary>
        /// Key of the raw licence string in the stored dictionary. GetLicense reads it through the
        /// indexer, so every decode needs it present, and its absence alone makes
        /// GetRegistrationState return NoLicenseAvailable.
        /// </summary>
        public const string ContentKey = "LicenseContent";

        private readonly ILicenseLibraryLogger _logger;
        private readonly TenantConfig _tenantConfig;
        private readonly ILicenseLibrary _licenseLibrary;
        /// <summary>
        /// Supplies the persisted model data passed with every decode; it is built in the
        /// constructor from the same tenant config, not injected.
        /// </summary>
        private readonly ILicensingModelDataProvider _licensingModelDataProvider;

        /// <summary>
        /// Keyed by (server state, local date state). A server LicenseExpired, InvalidLicense or
        /// LicenseDisabled wins over any local result. A server BeforeStartDate defers to the local
        /// result, so a start date reached locally gives ActiveLicense. Otherwise the more restrictive of
        /// the two is kept. Pairs not listed here fall back to ActiveLicense in GetRegistrationState.
        /// </summary>
        private static readonly IDictionary<Tuple<RegistrationState, RegistrationState>, RegistrationState> LibraryRegistrationStates = new Dictionary<Tuple<RegistrationState, RegistrationState>, RegistrationState>
        {
            {Tuple.Create(RegistrationState.ActiveLicense,RegistrationState.ActiveLicense), RegistrationState.ActiveLicense},
            {Tuple.Create(RegistrationState.ActiveLicense,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.ActiveLicenseInGracePeriod},
            {Tuple.Create(RegistrationState.ActiveLicense,RegistrationState.LicenseExpired), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.ActiveLicense,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.ActiveLicense,RegistrationState.SystemTimeTampering), RegistrationState.SystemTimeTampering},

            {Tuple.Create(RegistrationState.ActiveLicenseInGracePeriod,RegistrationState.ActiveLicense), RegistrationState.ActiveLicenseInGracePeriod},
            {Tuple.Create(RegistrationState.ActiveLicenseInGracePeriod,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.ActiveLicenseInGracePeriod},
            {Tuple.Create(RegistrationState.ActiveLicenseInGracePeriod,RegistrationState.LicenseExpired), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.ActiveLicenseInGracePeriod,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.ActiveLicenseInGracePeriod,RegistrationState.SystemTimeTampering), RegistrationState.SystemTimeTampering},

            {Tuple.Create(RegistrationState.LicenseExpired,RegistrationState.ActiveLicense), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.LicenseExpired,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.LicenseExpired,RegistrationState.LicenseExpired), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.LicenseExpired,RegistrationState.BeforeStartDate), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.LicenseExpired,RegistrationState.SystemTimeTampering), RegistrationState.LicenseExpired},

            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.ActiveLicense), RegistrationState.ActiveLicense},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.ActiveLicenseInGracePeriod},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.LicenseExpired), RegistrationState.LicenseExpired},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.SystemTimeTampering), RegistrationState.SystemTimeTampering},

            {Tuple.Create(RegistrationState.InvalidLicense,RegistrationState.ActiveLicense), RegistrationState.InvalidLicense},
            {Tuple.Create(RegistrationState.InvalidLicense,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.InvalidLicense},
            {Tuple.Create(RegistrationState.InvalidLicense,RegistrationState.LicenseExpired), RegistrationState.InvalidLicense},
            {Tuple.Create(RegistrationState.InvalidLicense,RegistrationState.BeforeStartDate), RegistrationState.InvalidLicense},
            {Tuple.Create(RegistrationState.InvalidLicense,RegistrationState.SystemTimeTampering), RegistrationState.InvalidLicense},

            {Tuple.Create(RegistrationState.LicenseDisabled,RegistrationState.ActiveLicense), RegistrationState.LicenseDisabled},
            {Tuple.Create(RegistrationState.LicenseDisabled,RegistrationState.ActiveLicenseInGracePeriod), RegistrationState.LicenseDisabled},
            {Tuple.Create(RegistrationState.LicenseDisabled,RegistrationState.LicenseExpired), RegistrationState.LicenseDisabled},
            {Tuple.Create(RegistrationState.LicenseDisabled,RegistrationState.BeforeStartDate), RegistrationState.LicenseDisabled},
            {Tuple.Create(RegistrationState.LicenseDisabled,RegistrationState.SystemTimeTampering), RegistrationState.LicenseDisabled},
        };

        public LicenseHandler(TenantConfig tenantConfig,
            ILicenseLibrary licenseLibrary)
        {
            _tenantConfig = tenantConfig;
            // The logger is read from tenantConfig at once, so a null config fails here rather
            // than on first use.
            _logger = tenantConfig.Logger;
            _licenseLibrary = licenseLibrary;
            _licensingModelDataProvider = new LicensingModelDataProvider(tenantConfig);
        }

        /// <summary>
        /// Exceptions from ComputeLibraryRegistrationState's decode are not caught there; they
        /// propagate through GetRegistrationState and land in the catches below.
        /// </summary>
        public async Task<RegistrationState> GetRegistrationStateAsync()
        {
            try
            {
                var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService,_logger);
                var licenseData = await keyValueStorage.LoadDataAsync();

                return GetRegistrationState(licenseData);
            }
            catch (LicenseException ex)
            {
                _logger.Error(ex.Message, ex);
                // Every load or decode failure is reported as InvalidLicense, so
                // IsRegisteredAsync returns false instead of throwing.
                return RegistrationState.InvalidLicense;
            }
            catch (Exception ex)
            {
                _logger.Error(UnexpectedExceptionMessage, ex);
                return RegistrationState.InvalidLicense;
            }
        }

        /// <summary>
        /// Example: a licence whose status is BEFORE_START_DATE, but whose start is no more than a
        /// day ahead locally and whose start-date check passes, gives the pair (BeforeStartDate,
        /// ActiveLicense), which the table maps to ActiveLicense.
        /// </summary>
        internal RegistrationState GetRegistrationState(IDictionary<string, string> licenseData)
        {
            // Checked first so an empty store never reaches the decoder: neither compute method
            // runs and no exception can arise from a missing key.
            if (!licenseData.ContainsKey(ContentKey))
            {
                return RegistrationState.NoLicenseAvailable;
            }

            var serverRegistrationState = ComputeServerRegistrationState(licenseData);
            // Each compute method decodes the licence on its own, so one state computation decodes
            // the same string at least twice.
            var libraryRegistrationState = ComputeLibraryRegistrationState(licenseData);

            // A missing pair, such as a local NoLicenseAvailable, yields ActiveLicense.
            return LibraryRegistrationStates.TryGetValue(Tuple.Create(serverRegistrationState, libraryRegistrationState), out var state) ? state : RegistrationState.ActiveLicense;
        }

        /// <summary>
        /// Uses UTC calendar days for the start and end checks. The start-date check runs only when
        /// both pass, so tampering is reported just for licences that are otherwise within their
        /// dates.
        /// </summary>
        private RegistrationState ComputeLibraryRegistrationState(
            IDictionary<string, string> licenseData)
        {
            var license = GetLicense(licenseData);
            var endDate = DateTimeOffset.FromUnixTimeSeconds(license.EndDate);
            var startDate = DateTimeOffset.FromUnixTimeSeconds(license.StartDate);

            // Allows one day of early start. With today as day 10, a start on day 11 gives 11 <
            // 11, false, so the licence counts as started; a start on day 12 gives 11 < 12, so
            // BeforeStartDate.
            if (DateTime.UtcNow.Date.AddDays(1) < startDate.UtcDateTime.Date)
            {
                return RegistrationState.BeforeStartDate;
            }

            // The end day itself still counts as active, since equal days fail the strict
            // comparison.
            if (DateTime.UtcNow.Date > endDate.UtcDateTime.Date)
            {
                // The grace end keeps the time of day of the end timestamp, while today is
                // midnight. Example: end on day 10 at 12:00 with a grace of 5 gives day 15 at
                // 12:00. Day 15 at 00:00 is not later, so it is still in grace; day 16 is expired.
                var gracePeriodEndDate = endDate.AddDays(license.GracePeriod);

                if (DateTime.UtcNow.Date > gracePeriodEndDate)
                {
                    return RegistrationState.LicenseExpired;
                }

                return RegistrationState.ActiveLicenseInGracePeriod;
            }

            // Any status other than Ok from the start-date service is treated as the clock having
            // been moved.
            if (StartDateService.ValidateLocalStartDate(licenseData) != OperationStatus.Ok)
            {
                return RegistrationState.SystemTimeTampering;
            }

            return RegistrationState.ActiveLicense;
        }

        private RegistrationState ComputeServerRegistrationState(
            IDictionary<string, string> licenseData)
        {
            try
            {
                var license = GetLicense(licenseData);

                // Matching is exact and case-sensitive on the status string.
                switch (license.LicenseStatus)
                {
                    case "BEFORE_START_DATE":
                        return RegistrationState.BeforeStartDate;

                    case "EXPIRED":
                        return RegistrationState.LicenseExpired;

                    case "DISABLED":
                        return RegistrationState.LicenseDisabled;

                    case "VALID":
                        return RegistrationState.ActiveLicense;

                    case "GRACE_PERIOD":
                        return RegistrationState.ActiveLicenseInGracePeriod;

                    // An unknown or null status becomes ActiveLicense. In the table that row
                    // passes the local result through unchanged.
                    default:
                        return RegistrationState.ActiveLicense;
                }
            }
            catch (Exception)
            {
                // Any failure to decode the stored licence maps to InvalidLicense. The table
                // lets that state override every local result.
                return RegistrationState.InvalidLicense;
            }
        }

        /// <summary>
        /// Answers whether a decodable licence is on file, not whether it is usable: expired,
        /// not-yet-started and tampered licences all return true.
        /// </summary>
        public async Task<bool> IsRegisteredAsync()
        {
            var registrationState = await GetRegistrationStateAsync();

            switch (registrationState)
            {
                case RegistrationState.BeforeStartDate:
                case RegistrationState.LicenseExpired:
                case RegistrationState.ActiveLicenseInGracePeriod:
                case RegistrationState.SystemTimeTampering:
                case RegistrationState.ActiveLicense:
                    return true;

                case RegistrationState.InvalidLicense:
                case RegistrationState.NoLicenseAvailable:
                    return false;

                // LicenseDisabled has no case above, so a disabled licence lands here and returns
                // false.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Throws if no licence is stored or it cannot be decoded, since the storage type comes
        /// from the decoded licence; nothing is saved in that case.
        /// </summary>
        public async Task EraseLocalLicenseAsync()
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();
            // Must run before Remove, because decoding reads the content key that Remove deletes.
            var licenseStorageType = GetLicenseStorageType(licenseData);
            licenseData.Remove(ContentKey);
            await keyValueStorage.SaveDataAsync(licenseData, licenseStorageType);
        }

        /// <summary>
        /// Every failure, including a missing content key, is logged and rethrown as
        /// KeyValueStorageDeserializeException with the original as its inner exception.
        /// </summary>
        internal async Task<LicenseInfo> GetLicenseAsync()
        {
            try
            {
                var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
                var licenseData = await keyValueStorage.LoadDataAsync();

                return GetLicense(licenseData);
            }
            catch (Exception ex)
            {
                _logger.Error(UnexpectedExceptionMessage, ex);
                throw new KeyValueStorageDeserializeException(ex);
            }
        }

        /// <summary>
        /// Fetches the model data afresh on every call, so each decode uses whatever is persisted
        /// at that moment.
        /// </summary>
        private LicenseInfo GetLicense(IDictionary<string, string> licenseData)
        {
            var persistedModelData = _licensingModelDataProvider.LicensingModelData();
            return _licenseLibrary.GetLicenseInfo(licenseData[ContentKey], persistedModelData);
        }

        /// <summary>
        /// The raw string is not checked before it is written into the loaded dictionary; other
        /// keys in the dictionary are saved back as loaded.
        /// </summary>
        public async Task StoreLicenseAsync(string rawData)
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();

            licenseData[ContentKey] = rawData;

            // Decodes the new content to choose the scope. If it cannot be decoded or has no
            // usable id, this throws before SaveDataAsync, so nothing is written.
            var licenseStorageType = GetLicenseStorageType(licenseData);
            await keyValueStorage.SaveDataAsync(licenseData, licenseStorageType);
        }

        public async Task<LicenseSummary> GetLicenseSummaryAsync()
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();
            // Computed before the try block, so only failures while reading licence fields fall
            // back to the state-only summary below.
            var registrationState = GetRegistrationState(licenseData);

            try
            {
                var licenseInfo = GetLicense(licenseData);

                return new LicenseSummary
                {
                    RegistrationState = registrationState,
                    Version = licenseInfo.Version,
                    Email = licenseInfo.Email,
                    EndDate = licenseInfo.EndDate,
                    StartDate = licenseInfo.StartDate,
                    GracePeriod = licenseInfo.GracePeriod,
                    BundleCode = licenseInfo.BundleCode,
                    SubscriptionCode = licenseInfo.SubscriptionCode,
                    NextCheckDate = licenseInfo.NextCheckDate,
                    ActivationId = licenseInfo.ActivationId,
                    LicenseCode = licenseInfo.LicenseCode,
                    LicenseModel = licenseInfo.LicenseModel,
                    VersionControl = licenseInfo.VersionControl
                };
            }
            catch(Exception)
            {
                // Carries the state alone; every licence field keeps its default.
                return new LicenseSummary
                {
                    RegistrationState = registrationState
                };
            }
        }

        public async Task<string> GetActivationIdAsync()
        {
            // Inherits GetLicenseAsync's wrapping, so a missing or undecodable licence throws
            // KeyValueStorageDeserializeException instead of returning null.
            return (await GetLicenseAsync()).ActivationId;
        }

        /// <summary>
        /// Checks ids in a fixed order, and the first non-null one wins: a licence with both UserId
        /// and MachineId is stored at user scope.
        /// </summary>
        private LicenseStorageType GetLicenseStorageType(IDictionary<string, string> licenseData)
        {
            var license = GetLicense(licenseData);

            if (license.LicensingModelData.UserId != null)
            {
                return LicenseStorageType.User;
            }

            if (license.LicensingModelData.MachineId != null)
            {
                return LicenseStorageType.Machine;
            }

            // An InstanceId alone is also stored at user scope.
            if (license.LicensingModelData.InstanceId != null)
            {
                return LicenseStorageType.User;
            }

            // Reached only when all three ids are null. The exception reaches StoreLicenseAsync or
            // EraseLocalLicenseAsync before anything is saved.
            throw new IncompatibleLicenseModelDataException();
        }
    }
}
