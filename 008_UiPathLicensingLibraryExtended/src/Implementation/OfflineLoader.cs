/*
 * Builds and consumes the text exchanged during offline licensing. It produces activation, update
 * and deactivation requests for a license code, and it accepts the service's response and stores
 * it as the local license. Each request combines the stored or supplied license code, the user and
 * machine identifiers and the collected metadata, and the shared license library formats it.
 * Update and deactivation need an existing registration and throw NotLicensedException without
 * one; activation requests need none.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;
using UiPath.Licensing.Library.Extended.Exceptions;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Handles offline activation scenarios
    /// </summary>
    internal class OfflineLoader
    {
        private readonly ILicenseHandler _licenseHandler;
        private readonly ILicenseLibraryLogger _logger;
        private readonly ILicenseLibrary _licenseLibrary;
        private readonly ILicensingModelDataProvider _licensingModelDataProvider;

        /// <summary>
        ///     Constructs an offline loader
        /// </summary>
        public OfflineLoader(ILicenseLibrary licenseLibrary, ILicenseHandler licenseHandler,
            TenantConfig tenantConfig)
        {
            _licenseHandler = licenseHandler;
            _licenseLibrary = licenseLibrary;
            _logger = tenantConfig.Logger;
            _licensingModelDataProvider = new LicensingModelDataProvider(tenantConfig);
        }

        /// <summary>
        ///     Activates the license (replaces it)
        /// </summary>
        public async Task<OperationStatus> ActivateOfflineLicenseAsync(string response)
        {
            _logger.Info("Handling offline import : response:" + response);
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();
            // The response is passed to the library with this machine's identifiers before
            // anything is stored. Its return value is not used, so only an exception from this
            // call stops the import, and in that case nothing has been written yet.
            _licenseLibrary.GetLicenseInfo(response, licensingModelData);
            // Any failure while storing erases the local license, so no license remains after a
            // failed store. Licensing exceptions keep their type, and all others are reported as
            // IncompatibleLicenseFormatException.
            try
            {
                await _licenseHandler.StoreLicenseAsync(response);
            }
            catch (LicenseException)
            {
                await _licenseHandler.EraseLocalLicenseAsync(); //revert activation
                throw;
            }
            catch (Exception e)
            {
                await _licenseHandler.EraseLocalLicenseAsync(); //revert activation
                throw new IncompatibleLicenseFormatException(e);
            }

            _logger.Info("Handled offline import.");

            // Success always reports Ok; failures are signaled only by exceptions.
            return OperationStatus.Ok;
        }

        public async Task<string> GetOfflineDeactivationRequestAsync()
        {
            if (!await _licenseHandler.IsRegisteredAsync())
            {
                _logger.Info("No license available - no offline update license request will be generated");
                throw new NotLicensedException();
            }

            // The license code comes from the stored license summary, so the request is tied to
            // the license that is currently registered.
            var licenseCode = (await _licenseHandler.GetLicenseSummaryAsync()).LicenseCode;
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();
            // Deactivation sends only the collected metadata, with no user entries merged in.
            var payload = await MetadataProvider.Instance.GetMetadataAsync();
            return _licenseLibrary.GetOfflineDeactivationRequest(licenseCode, licensingModelData, payload);
        }

        public async Task<string> GetOfflineActivationRequestAsync(string licenseCode, string email,
            IDictionary<string, string> userMetadata)
        {
            // There is no registration check here, so an activation request can be produced
            // whether or not a license is already stored.
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();
            // User metadata overrides any collected value that has the same key.
            var payload = await MetadataProvider.Instance.MergeAsync(userMetadata);
            return _licenseLibrary.GetOfflineActivationRequest(licenseCode, licensingModelData, email,
                payload);
        }

        public async Task<string> GetOfflineUpdateRequestAsync(IDictionary<string, string> userMetadata)
        {
            if (!await _licenseHandler.IsRegisteredAsync())
            {
                _logger.Info("No license available - no offline update license request will be generated");
                throw new NotLicensedException();
            }

            var licenseCode = (await _licenseHandler.GetLicenseSummaryAsync()).LicenseCode;
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();
            var payload = await MetadataProvider.Instance.MergeAsync(userMetadata);
            // An update request is an activation request for the stored code, with no email.
            return _licenseLibrary.GetOfflineActivationRequest(licenseCode, licensingModelData, null,
                payload);
        }
    }
}
