using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.OperationStatus;
using UiPath.Licensing.Library.Extended.Exceptions;
using UiPath.Licensing.Library.Extended.Models;
using UiPath.Licensing.Library.Extended.Services;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    internal class LicenseHandler : ILicenseHandler
    {
        private const string UnexpectedExceptionMessage = "Unexpected exception:";
        public const string ContentKey = "LicenseContent";

        private readonly ILicenseLibraryLogger _logger;
        private readonly TenantConfig _tenantConfig;
        private readonly ILicenseLibrary _licenseLibrary;
        private readonly ILicensingModelDataProvider _licensingModelDataProvider;

        /// <summary>
        /// Keyed by (server state, local date state). A server Expired, HardwareIdMismatch or
        /// Disabled wins over any local result. A server BeforeStartDate defers to the local
        /// result, so a start date reached locally gives Valid. Otherwise the more restrictive of
        /// the two is kept. Pairs not listed here fall back to Valid in GetRegistrationState.
        /// </summary>
        private static readonly IDictionary<Tuple<RegistrationState, RegistrationState>, RegistrationState> LibraryRegistrationStates = new Dictionary<Tuple<RegistrationState, RegistrationState>, RegistrationState>
        {
            {Tuple.Create(RegistrationState.Valid,RegistrationState.Valid), RegistrationState.Valid},
            {Tuple.Create(RegistrationState.Valid,RegistrationState.GracePeriod), RegistrationState.GracePeriod},
            {Tuple.Create(RegistrationState.Valid,RegistrationState.Expired), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.Valid,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.Valid,RegistrationState.SystemDateTimeInvalid), RegistrationState.SystemDateTimeInvalid},

            {Tuple.Create(RegistrationState.GracePeriod,RegistrationState.Valid), RegistrationState.GracePeriod},
            {Tuple.Create(RegistrationState.GracePeriod,RegistrationState.GracePeriod), RegistrationState.GracePeriod},
            {Tuple.Create(RegistrationState.GracePeriod,RegistrationState.Expired), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.GracePeriod,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.GracePeriod,RegistrationState.SystemDateTimeInvalid), RegistrationState.SystemDateTimeInvalid},

            {Tuple.Create(RegistrationState.Expired,RegistrationState.Valid), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.Expired,RegistrationState.GracePeriod), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.Expired,RegistrationState.Expired), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.Expired,RegistrationState.BeforeStartDate), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.Expired,RegistrationState.SystemDateTimeInvalid), RegistrationState.Expired},

            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.Valid), RegistrationState.Valid},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.GracePeriod), RegistrationState.GracePeriod},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.Expired), RegistrationState.Expired},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.BeforeStartDate), RegistrationState.BeforeStartDate},
            {Tuple.Create(RegistrationState.BeforeStartDate,RegistrationState.SystemDateTimeInvalid), RegistrationState.SystemDateTimeInvalid},

            {Tuple.Create(RegistrationState.HardwareIdMismatch,RegistrationState.Valid), RegistrationState.HardwareIdMismatch},
            {Tuple.Create(RegistrationState.HardwareIdMismatch,RegistrationState.GracePeriod), RegistrationState.HardwareIdMismatch},
            {Tuple.Create(RegistrationState.HardwareIdMismatch,RegistrationState.Expired), RegistrationState.HardwareIdMismatch},
            {Tuple.Create(RegistrationState.HardwareIdMismatch,RegistrationState.BeforeStartDate), RegistrationState.HardwareIdMismatch},
            {Tuple.Create(RegistrationState.HardwareIdMismatch,RegistrationState.SystemDateTimeInvalid), RegistrationState.HardwareIdMismatch},

            {Tuple.Create(RegistrationState.Disabled,RegistrationState.Valid), RegistrationState.Disabled},
            {Tuple.Create(RegistrationState.Disabled,RegistrationState.GracePeriod), RegistrationState.Disabled},
            {Tuple.Create(RegistrationState.Disabled,RegistrationState.Expired), RegistrationState.Disabled},
            {Tuple.Create(RegistrationState.Disabled,RegistrationState.BeforeStartDate), RegistrationState.Disabled},
            {Tuple.Create(RegistrationState.Disabled,RegistrationState.SystemDateTimeInvalid), RegistrationState.Disabled},
        };

        public LicenseHandler(TenantConfig tenantConfig,
            ILicenseLibrary licenseLibrary)
        {
            _tenantConfig = tenantConfig;
            _logger = tenantConfig.Logger;
            _licenseLibrary = licenseLibrary;
            // The model data provider is created here from the same tenant config. GetLicense
            // reads persisted model data from it on every decode.
            _licensingModelDataProvider = new LicensingModelDataProvider(tenantConfig);
        }

        public async Task<RegistrationState> GetRegistrationStateAsync()
        {
            try
            {
                // A new storage wrapper is made on every call, so each call reads the current
                // persisted data.
                var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService,_logger);
                var licenseData = await keyValueStorage.LoadDataAsync();

                return GetRegistrationState(licenseData);
            }
            catch (LicenseException ex)
            {
                _logger.Error(ex.Message, ex);
                // Every load or decode failure is reported as HardwareIdMismatch, so
                // IsRegisteredAsync returns false instead of throwing.
                return RegistrationState.HardwareIdMismatch;
            }
            catch (Exception ex)
            {
                _logger.Error(UnexpectedExceptionMessage, ex);
                return RegistrationState.HardwareIdMismatch;
            }
        }

        internal RegistrationState GetRegistrationState(IDictionary<string, string> licenseData)
        {
            // With no stored content there is nothing to decode, so the date and server checks are
            // skipped.
            if (!licenseData.ContainsKey(ContentKey))
            {
                return RegistrationState.UnregisteredOrNotActivated;
            }

            var serverRegistrationState = ComputeServerRegistrationState(licenseData);
            var libraryRegistrationState = ComputeLibraryRegistrationState(licenseData);

            // A missing pair, such as a local UnregisteredOrNotActivated, yields Valid.
            return LibraryRegistrationStates.TryGetValue(Tuple.Create(serverRegistrationState, libraryRegistrationState), out var state) ? state : RegistrationState.Valid;
        }

        private RegistrationState ComputeLibraryRegistrationState(
            IDictionary<string, string> licenseData)
        {
            var license = GetLicense(licenseData);
            var endDate = DateTimeOffset.FromUnixTimeSeconds(license.EndDate);
            var startDate = DateTimeOffset.FromUnixTimeSeconds(license.StartDate);

            // Gives one day of slack before the start date. With today 10 Jan UTC, a start of 11
            // Jan already counts as started, while a start of 12 Jan gives BeforeStartDate.
            if (DateTime.UtcNow.Date.AddDays(1) < startDate.UtcDateTime.Date)
            {
                return RegistrationState.BeforeStartDate;
            }

            // The end date's whole day is still valid, because only dates are compared. With an
            // end of 31 Mar 00:00 UTC and GracePeriod 7, 1–7 Apr give GracePeriod and 8 Apr gives
            // Expired.
            if (DateTime.UtcNow.Date > endDate.UtcDateTime.Date)
            {
                var gracePeriodEndDate = endDate.AddDays(license.GracePeriod);

                if (DateTime.UtcNow.Date > gracePeriodEndDate)
                {
                    return RegistrationState.Expired;
                }

                return RegistrationState.GracePeriod;
            }

            // The clock check is reached only when today falls between the start and end dates.
            // Date-based states take priority over a clock failure.
            if (StartDateService.ValidateLocalStartDate(licenseData) != OperationStatus.Success)
            {
                return RegistrationState.SystemDateTimeInvalid;
            }

            return RegistrationState.Valid;
        }

        private RegistrationState ComputeServerRegistrationState(
            IDictionary<string, string> licenseData)
        {
            try
            {
                var license = GetLicense(licenseData);

                switch (license.LicenseStatus)
                {
                    case "BEFORE_START_DATE":
                        return RegistrationState.BeforeStartDate;

                    case "EXPIRED":
                        return RegistrationState.Expired;

                    case "DISABLED":
                        return RegistrationState.Disabled;

                    case "VALID":
                        return RegistrationState.Valid;

                    case "GRACE_PERIOD":
                        return RegistrationState.GracePeriod;

                    default:
                        return RegistrationState.Valid;
                }
            }
            catch (Exception)
            {
                // Any failure to decode the stored licence maps to HardwareIdMismatch. The table
                // lets that state override every local result.
                return RegistrationState.HardwareIdMismatch;
            }
        }

        public async Task<bool> IsRegisteredAsync()
        {
            var registrationState = await GetRegistrationStateAsync();

            // Registered means a readable licence is stored, even if it is expired, not yet
            // started or the clock is off. Only mismatch, absence and unknown states count as not
            // registered.
            switch (registrationState)
            {
                case RegistrationState.BeforeStartDate:
                case RegistrationState.Expired:
                case RegistrationState.GracePeriod:
                case RegistrationState.SystemDateTimeInvalid:
                case RegistrationState.Valid:
                    return true;

                case RegistrationState.HardwareIdMismatch:
                case RegistrationState.UnregisteredOrNotActivated:
                    return false;

                default:
                    return false;
            }
        }

        public async Task EraseLocalLicenseAsync()
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();
            // The storage type must be read before the content is removed. GetLicense indexes
            // ContentKey and would throw once it is gone.
            var licenseStorageType = GetLicenseStorageType(licenseData);
            // Only the licence content is dropped. Other keys in the stored data are saved back
            // unchanged.
            licenseData.Remove(ContentKey);
            await keyValueStorage.SaveDataAsync(licenseData, licenseStorageType);
        }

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
                // Any load or decode error, including a missing ContentKey, surfaces as
                // KeyValueStorageDeserializeException. GetActivationIdAsync inherits this.
                throw new KeyValueStorageDeserializeException(ex);
            }
        }

        private LicenseInfo GetLicense(IDictionary<string, string> licenseData)
        {
            var persistedModelData = _licensingModelDataProvider.LicensingModelData();
            // Throws KeyNotFoundException when ContentKey is absent. Callers either check for the
            // key first or catch the exception.
            return _licenseLibrary.GetLicenseInfo(licenseData[ContentKey], persistedModelData);
        }

        public async Task StoreLicenseAsync(string rawData)
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();

            // The content is set first so that the storage type comes from the new licence. If
            // rawData cannot be decoded, GetLicenseStorageType throws before SaveDataAsync, and
            // nothing is persisted.
            licenseData[ContentKey] = rawData;

            var licenseStorageType = GetLicenseStorageType(licenseData);
            await keyValueStorage.SaveDataAsync(licenseData, licenseStorageType);
        }

        public async Task<LicenseSummary> GetLicenseSummaryAsync()
        {
            var keyValueStorage = new KeyValueStorage(_tenantConfig.LicensePersistService, _logger);
            var licenseData = await keyValueStorage.LoadDataAsync();
            // Load and state errors here are outside the try and propagate to the caller. Only the
            // licence-detail read below is guarded.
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
                // If the details cannot be decoded, the summary still carries the computed state,
                // and all other fields keep their defaults.
                return new LicenseSummary
                {
                    RegistrationState = registrationState
                };
            }
        }

        public async Task<string> GetActivationIdAsync()
        {
            return (await GetLicenseAsync()).ActivationId;
        }

        private LicenseStorageType GetLicenseStorageType(IDictionary<string, string> licenseData)
        {
            var license = GetLicense(licenseData);

            // The order matters. UserId is checked before MachineId, and a licence holding only an
            // InstanceId is also stored per user. A licence with none of the three cannot be
            // stored or erased.
            if (license.LicensingModelData.UserId != null)
            {
                return LicenseStorageType.User;
            }

            if (license.LicensingModelData.MachineId != null)
            {
                return LicenseStorageType.Machine;
            }

            if (license.LicensingModelData.InstanceId != null)
            {
                return LicenseStorageType.User;
            }

            throw new IncompatibleLicenseModelDataException();
        }
    }
}
